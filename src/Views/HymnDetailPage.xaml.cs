/*
 * Shows one hymn chosen by the route's "id" query value, loading it through the view model each
 * time the page appears and calling Stop whenever the page disappears. The click and seek handlers
 * pass their work to the view model or to the platform preferences and share services. Saving and
 * suggesting do nothing until the view model reports a loaded hymn id other than 0.
 */
using CyroLia.Controls;
using CyroLia.ViewModels;

namespace CyroLia.Views;

[QueryProperty(nameof(HymnId), "id")]
public partial class HymnDetailPage : WorshipPage
{
    private readonly HymnDetailViewModel _viewModel;
    private int _hymnId;

    public string HymnId
    {
        set
        {
            // A value that does not parse leaves the previous id in place, and if no id was ever
            // set, LoadAsync receives 0.
            if (int.TryParse(value, out var parsedHymnId))
            {
                _hymnId = parsedHymnId;
            }
        }
    }

    public HymnDetailPage(HymnDetailViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    private async void OnSaveClicked(object? sender, EventArgs e)
    {
        if (_viewModel.LoadedHymnId == 0)
        {
            return;
        }

        // The id stored is the one the view model loaded, not the route value, and each save
        // overwrites the last.
        Preferences.Default.Set("saved_hymn", _viewModel.LoadedHymnId);
        await DisplayAlertAsync("Hymn saved", "You can reopen this hymn from Settings.", "OK");
    }

    private void OnAudioOptionsClicked(object? sender, EventArgs e)
    {
        // The button's tooltip and screen-reader text are rewritten to name the next action, and
        // the casts expect the handler to be attached to a BindableObject.
        AudioOptions.IsVisible = !AudioOptions.IsVisible;
        var actionText = AudioOptions.IsVisible
            ? "Hide listening options"
            : "Show listening options";
        ToolTipProperties.SetText((BindableObject)sender!, actionText);
        SemanticProperties.SetDescription((BindableObject)sender!, actionText);
    }

    private void OnSeekStarted(object? sender, EventArgs e)
        => _viewModel.BeginSeek();

    /// <summary>
    /// The slider's value is read once, when the drag ends, and passed to SeekTo after BeginSeek
    /// ran at the start.
    /// </summary>
    private void OnSeekCompleted(object? sender, EventArgs e)
        => _viewModel.SeekTo(AudioSeek.Value);

    private async void OnShareClicked(object? sender, EventArgs e)
    {
        await Share.Default.RequestAsync(new ShareTextRequest
        {
            Title = _viewModel.HymnTitle,
            Text = $"{_viewModel.HymnTitle}\n\n" +
                   $"{_viewModel.LyricsText}\n\n" +
                   $"{_viewModel.CollectionText}\n" +
                   $"{_viewModel.LyricsByText} · {_viewModel.CopyrightText}"
        });
    }

    /// <summary>
    /// Asks for a stanza and line (both optional), the kind of correction and a comment, and sends
    /// them to the AppManagers; a location the lyrics do not have is refused with its message.
    /// </summary>
    private async void OnSuggestClicked(object? sender, EventArgs e)
    {
        if (_viewModel.LoadedHymnId == 0)
        {
            return;
        }

        const string title = "Suggest a correction";
        var stanza = await DisplayPromptAsync(title, "Stanza number (leave blank for the whole hymn)", keyboard: Keyboard.Numeric);
        // A blank stanza skips the line prompt and uses "" so that the null check below treats
        // only a cancelled prompt as cancelling.
        var line = string.IsNullOrWhiteSpace(stanza) ? "" : await DisplayPromptAsync(title, "Line number in that stanza (optional)", keyboard: Keyboard.Numeric);
        var kind = stanza is null || line is null ? null
            : await DisplayActionSheetAsync("What kind of correction?", "Cancel", null, "Wording", "Spelling", "Missing line", "Credits", "Other");
        // Cancelling at any step leaves comment null, so the blank check returns without sending.
        var comment = kind is null or "Cancel" ? null : await DisplayPromptAsync(title, "What should change?");
        if (string.IsNullOrWhiteSpace(comment))
        {
            return;
        }

        // A number that does not read counts as 0, which no stanza or line has.
        static int? Number(string? text) => string.IsNullOrWhiteSpace(text) ? null : int.TryParse(text, out var n) ? n : 0;
        try
        {
            // kind is set here because a non-blank comment is asked for only after a kind was
            // chosen. For example, stanza "3" and line "" become 3 and null.
            await _viewModel.SuggestAsync(kind!, Number(stanza), Number(line), comment);
            await DisplayAlertAsync("Suggestion sent", "Thank you. An AppManager will review it.", "OK");
        }
        catch (Exception exception)
        {
            // A refused location or any other failure from SuggestAsync is shown by its message
            // instead of escaping this async void handler.
            await DisplayAlertAsync(title, exception.Message, "OK");
        }
    }

    protected override void OnDisappearing()
    {
        _viewModel.Stop();
        base.OnDisappearing();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The load runs on every appearance, so returning to the page reloads the hymn.
        await _viewModel.LoadAsync(_hymnId);
    }
}
