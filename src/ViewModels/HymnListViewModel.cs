using System.Windows.Input;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Infrastructure.Seed;
using CyroLia.Models;

namespace CyroLia.ViewModels;

/// <summary>
/// The hymn library: seeded on first load, listed and searched; while searching, the online
/// catalogue entries with no bundled hymn follow the results.
/// </summary>
public sealed class HymnListViewModel : ViewModelBase
{
    private readonly IHymnRepository _repository;
    private IReadOnlyList<HymnEntity> _hymns = [];
    private IReadOnlyList<RccgOnlineReference> _onlineReferences = [];
    private string _searchText = "";
    private bool _seeded;

    public HymnListViewModel(IHymnRepository repository)
    {
        _repository = repository;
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
            : RccgOnlineReferences.Search(SearchText, RccgOnlineReferences.AvailableAlongside(await _repository.GetAllAsync()));
    }

    private async Task DeleteAsync(HymnEntity hymn)
    {
        if (!await Shell.Current.CurrentPage.DisplayAlertAsync("Delete hymn", $"Delete {hymn.Title} from this device?", "Delete", "Keep"))
            return;
        await _repository.DeleteAsync(hymn.Id);
        await SearchAsync();
    }
}
