using CyroLia.Controls;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Seed;

namespace CyroLia.Views;

/// <summary>Home: the library at a glance and the ways into Categories, Themes and About.</summary>
public sealed class MainPage : WorshipPage
{
    private readonly IHymnRepository _repository;
    private readonly Label _count = new();
    private bool _seeded;

    public MainPage(IHymnRepository repository)
    {
        _repository = repository;
        Title = "Home";
        var eyebrow = new Label { Text = "HYMNS · SCRIPTURE · COMMUNITY" };
        var heading = new Label { Text = "Welcome" };
        eyebrow.SetDynamicResource(StyleProperty, "Eyebrow");
        heading.SetDynamicResource(StyleProperty, "Heading");
        _count.SetDynamicResource(StyleProperty, "Caption");
        var layout = new VerticalStackLayout { Padding = 16, Spacing = 12, MaximumWidthRequest = 760, Children = { eyebrow, heading, _count } };
        foreach (var (text, route) in new[] { ("Categories", "CategoriesPage"), ("Themes", "ThemesPage"), ("About & Contact", "AboutPage") })
        {
            var button = new Button { Text = text, MinimumHeightRequest = 48 };
            button.Clicked += async (_, _) => await Shell.Current.GoToAsync(route);
            layout.Add(button);
        }
        Content = new ScrollView { Content = layout };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The packs are imported once per page, as the hymn list does; later visits only count.
        if (!_seeded)
        {
            await HymnSeeder.SeedAsync(_repository);
            _seeded = true;
        }
        var count = await _repository.CountAsync();
        _count.Text = $"{count} {(count == 1 ? "hymn" : "hymns")} in your library";
    }
}
