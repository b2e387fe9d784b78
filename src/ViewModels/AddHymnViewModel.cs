/*
 * Takes a new hymn from the shared form and sends it to the community service as a proposal. Only
 * when that send succeeds is the hymn stored locally, with a source key made from the submit
 * call's result. The required fields are checked first. The form values are then copied onto a
 * fresh entity that feeds the proposal and is later saved, so both carry the same trimmed values.
 */
using System.Windows.Input;
using CyroLia.Community;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;
using CyroLia.Services;

namespace CyroLia.ViewModels;

/// <summary>
/// "Submit for review": the hymn is sent to the AppManagers as a proposal and, once sent, kept on
/// this device, held for review.
/// </summary>
public sealed class AddHymnViewModel : HymnFormViewModel
{
    private readonly CommunityClient _community;

    public AddHymnViewModel(IHymnRepository repository, CommunityClient community) : base(repository)
    {
        _community = community;
        // Both commands run their async work inside a lambda; "..": returns to the previous page.
        SaveCommand = new Command(async () => await SubmitAsync());
        CancelCommand = new Command(async () => await Shell.Current.GoToAsync(".."));
    }

    public ICommand SaveCommand { get; }
    public ICommand CancelCommand { get; }

    /// <summary>With an id, the form starts from that hymn; without, it keeps what it holds.</summary>
    public async Task LoadAsync(int? id)
    {
        // An id with no matching hymn leaves the form as it is, just as when no id is given.
        if (id is { } hymnId && await Repository.GetByIdAsync(hymnId) is { } hymn)
            Fill(hymn);
    }

    private async Task SubmitAsync()
    {
        if (!await CheckRequiredAsync())
            return;
        var hymn = new HymnEntity();
        ApplyTo(hymn);
        try
        {
            // The key is the community prefix followed by the value SubmitHymnAsync returns. Enum
            // fields travel as their names through ToString.
            hymn.SourceKey = HymnIsolation.CommunityPrefix + await _community.SubmitHymnAsync(new HymnProposal
            {
                Number = hymn.HymnNumber, Title = hymn.Title, Denomination = hymn.Denomination, Collection = hymn.CollectionTitle,
                Edition = hymn.Edition, Lyrics = hymn.Lyrics, Language = hymn.Language.ToString(), Author = hymn.LyricsBy,
                MusicBy = hymn.MusicBy, Publisher = hymn.Publisher, SourceUrl = hymn.SourceUrl, SourceCredit = hymn.SourceCredit,
                Notes = hymn.WordingNotes, AlternateTitle = hymn.AlternateTitle, ScriptureReference = hymn.ScriptureReference,
                CopyrightStatus = hymn.CopyrightStatus.ToString(), Category = hymn.Category.ToString(), Theme = hymn.Theme.ToString(),
                Meter = hymn.Meter.ToString(), KeySignature = hymn.KeySignature.ToString()
            });
        }
        catch (Exception exception)
        {
            // Any failure, including one raised by the service, returns before the local save, so
            // no hymn is kept that the service did not accept.
            await Alert("Submit for review", $"Your hymn could not be sent, so it is not kept: {exception.Message}");
            return;
        }
        // The local save runs only after a successful submit, so every hymn stored here has a
        // SourceKey built from a submit result.
        await Repository.AddAsync(hymn);
        await Alert("Submitted for review", "Your hymn was sent for AppManager approval. It is kept on this device, held for review, until then.");
        await Shell.Current.GoToAsync("..");
    }
}
