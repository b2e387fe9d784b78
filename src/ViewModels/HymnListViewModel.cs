using System.Windows.Input;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Infrastructure.Seed;
using CyroLia.Models;
using CyroLia.Services;

namespace CyroLia.ViewModels;

/// <summary>
/// The hymn library: seeded on first load, listed and searched; while searching, the online
/// catalogue entries with no bundled hymn follow the results.
/// </summary>
public sealed class HymnListViewModel : ViewModelBase
{
    private readonly IHymnRepository _repository;
    private readonly PdfExporter _exporter;
    private IReadOnlyList<HymnEntity> _hymns = [];
    private IReadOnlyList<RccgOnlineReference> _onlineReferences = [];
    private string _searchText = "", _exportFrom = "", _exportTo = "";
    private bool _seeded;

    public HymnListViewModel(IHymnRepository repository, PdfExporter exporter)
    {
        _repository = repository;
        _exporter = exporter;
        ExportCommand = new Command(async () => await ExportAsync());
        SearchCommand = new Command(async () => await SearchAsync());
        OpenHymnCommand = new Command<HymnEntity>(async hymn => await Shell.Current.GoToAsync($"HymnDetailPage?id={hymn.Id}"));
        EditHymnCommand = new Command<HymnEntity>(async hymn => await Shell.Current.GoToAsync($"EditHymnPage?id={hymn.Id}"));
        DeleteHymnCommand = new Command<HymnEntity>(async hymn => await DeleteAsync(hymn));
        AddHymnCommand = new Command(async () => await Shell.Current.GoToAsync("AddHymnPage"));
        OpenReferenceCommand = new Command<RccgOnlineReference>(async reference => await Launcher.Default.OpenAsync(new Uri(reference.Url)));
    }

    public IReadOnlyList<HymnEntity> Hymns { get => _hymns; private set => Set(ref _hymns, value); }

    public IReadOnlyList<RccgOnlineReference> OnlineReferences
    {
        get => _onlineReferences;
        private set
        {
            Set(ref _onlineReferences, value);
            OnPropertyChanged(nameof(HasOnlineReferences));
        }
    }

    public bool HasOnlineReferences => OnlineReferences.Count > 0;

    public string SearchText { get => _searchText; set => Set(ref _searchText, value ?? ""); }

    /// <summary>Hymn numbers bounding the PDF export; both blank exports the hymns shown.</summary>
    public string ExportFrom { get => _exportFrom; set => Set(ref _exportFrom, value ?? ""); }
    public string ExportTo { get => _exportTo; set => Set(ref _exportTo, value ?? ""); }

    public ICommand ExportCommand { get; }
    public ICommand SearchCommand { get; }
    public ICommand OpenHymnCommand { get; }
    public ICommand EditHymnCommand { get; }
    public ICommand DeleteHymnCommand { get; }
    public ICommand AddHymnCommand { get; }
    public ICommand OpenReferenceCommand { get; }

    public async Task LoadAsync()
    {
        if (!_seeded)
        {
            await HymnSeeder.SeedAsync(_repository);
            _seeded = true;
        }
        await SearchAsync();
    }

    public async Task SearchAsync()
    {
        Hymns = await _repository.SearchAsync(SearchText);
        OnlineReferences = string.IsNullOrWhiteSpace(SearchText)
            ? []
            : RccgOnlineReferences.Search(SearchText, RccgOnlineReferences.AvailableAlongside(HymnIsolation.Visible(await _repository.GetAllAsync())));
    }

    private async Task ExportAsync()
    {
        // A number that does not read counts as 0, which the selection refuses as not positive.
        static int? Bound(string text) => string.IsNullOrWhiteSpace(text) ? null : int.TryParse(text.Trim(), out var n) ? n : 0;
        try
        {
            var file = await _exporter.ExportHymnsAsync(Hymns, Bound(ExportFrom), Bound(ExportTo));
            await Share.Default.RequestAsync(new ShareFileRequest { Title = "Hymns", File = new ShareFile(file) });
        }
        catch (ArgumentException exception)
        {
            await Alert("Export PDF", exception.Message);
        }
    }

    private async Task DeleteAsync(HymnEntity hymn)
    {
        if (!await Shell.Current.CurrentPage.DisplayAlertAsync("Delete hymn", $"Delete {hymn.Title} from this device?", "Delete", "Keep"))
            return;
        await _repository.DeleteAsync(hymn.Id);
        await SearchAsync();
    }
}
