using System.Windows.Input;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;

namespace CyroLia.ViewModels;

/// <summary>
/// Edits a hymn for an AppManager (the page checks the role). Saving publishes a hymn held for
/// review, which releases it.
/// </summary>
public sealed class EditHymnViewModel : HymnFormViewModel, IQueryAttributable
{
    private HymnEntity? _hymn;

    public EditHymnViewModel(IHymnRepository repository) : base(repository)
    {
        SaveCommand = new Command(async () => await SaveAsync());
        RemovePianoTuneCommand = new Command(() => PianoTunePath = null);
    }

    public ICommand SaveCommand { get; }
    public ICommand RemovePianoTuneCommand { get; }

    /// <summary>Shell hands the "id" query to the page's binding context.</summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var id) && int.TryParse(id?.ToString(), out var hymnId))
            await LoadAsync(hymnId);
    }

    public async Task LoadAsync(int id)
    {
        _hymn = await Repository.GetByIdAsync(id);
        if (_hymn is not null)
            Fill(_hymn);
    }

    private async Task SaveAsync()
    {
        if (_hymn is null || !await CheckRequiredAsync())
            return;
        ApplyTo(_hymn);
        if (HymnIsolation.IsIsolated(_hymn))
            _hymn.PublicationRevision = 1;
        await Repository.UpdateAsync(_hymn);
        await Alert("Hymn saved", $"{_hymn.Title} is saved.");
        await Shell.Current.GoToAsync("..");
    }
}
