using CyroLia.Controls;
using CyroLia.Infrastructure.Database;
using CyroLia.Models;
using CyroLia.Services;

namespace CyroLia.Views;

/// <summary>
/// Every reference the app holds: general entries, Bible editions, hymns and the Bible notes of
/// saved chapters, searched by category and words. An entry shows its details, its link and its
/// packaged text.
/// </summary>
public sealed class GlobalReferencePage : WorshipPage
{
    private readonly Picker _category = new() { Title = "Category", ItemsSource = ReferenceCatalog.Categories, SelectedIndex = 0 };
    private readonly SearchBar _words = new() { Placeholder = "Search references" };
    private readonly VerticalStackLayout _results = new() { Spacing = 6 };
    private readonly Label _title = new(), _subtitle = new(), _details = new() { LineHeight = 1.3 }, _text = new() { FontFamily = "BookSerif" };
    private readonly Button _link = new() { MinimumHeightRequest = 44, IsVisible = false };
    private IReadOnlyList<ReferenceEntry> _entries = [];

    public GlobalReferencePage()
    {
        Title = "Global reference";
        var heading = new Label { Text = "Global reference" };
        heading.SetDynamicResource(StyleProperty, "Heading");
        _title.SetDynamicResource(StyleProperty, "Eyebrow");
        _subtitle.SetDynamicResource(StyleProperty, "Caption");
        _category.SelectedIndexChanged += (_, _) => Show();
        _words.TextChanged += (_, _) => Show();
        _link.Clicked += async (_, _) =>
        {
            if (!await Launcher.Default.TryOpenAsync(new Uri(_link.CommandParameter!.ToString()!)))
                await DisplayAlertAsync("Open link", _link.CommandParameter.ToString(), "Close");
        };
        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16, Spacing = 10, MaximumWidthRequest = 760,
                Children = { heading, new SelectField { Caption = "Category", Input = _category }, _words, _title, _subtitle, _details, _link, _text, _results }
            }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        var services = MauiProgram.Services!;
        var hymns = await services.GetRequiredService<IHymnRepository>().GetAllAsync();
        var notes = (await services.GetRequiredService<BibleService>().SavedChaptersAsync())
            .Select(saved => ReferenceCatalog.BibleNotes(saved.File, saved.Passage)).OfType<ReferenceEntry>();
        _entries = ReferenceCatalog.General()
            .Concat(BibleTranslation.Available.Select(ReferenceCatalog.BibleEdition))
            .Concat(hymns.Select(ReferenceCatalog.Hymn))
            .Concat(notes).ToArray();
        Show();
    }

    private void Show()
    {
        _results.Clear();
        (_title.Text, _subtitle.Text, _details.Text, _text.Text, _link.IsVisible) = ("", "", "", "", false);
        foreach (var entry in ReferenceCatalog.Search(_entries, (string)_category.SelectedItem, _words.Text))
        {
            var button = new Button { Text = $"{entry.Title} · {entry.Subtitle}", MinimumHeightRequest = 44 };
            button.SetDynamicResource(StyleProperty, "SecondaryButton");
            button.Clicked += async (_, _) => await OpenAsync(entry);
            _results.Add(button);
        }
    }

    private async Task OpenAsync(ReferenceEntry entry)
    {
        (_title.Text, _subtitle.Text, _details.Text) = (entry.Title.ToUpperInvariant(), entry.Subtitle, entry.Details);
        (_link.Text, _link.CommandParameter, _link.IsVisible) = ("Open link ↗", entry.Url, entry.Url.Length > 0);
        _text.Text = "";
        if (entry.Asset.Length > 0)
        {
            await using var stream = await FileSystem.OpenAppPackageFileAsync(entry.Asset);
            _text.Text = await new StreamReader(stream).ReadToEndAsync();
        }
    }
}
