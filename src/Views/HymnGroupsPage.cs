using CyroLia.Controls;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;

namespace CyroLia.Views;

/// <summary>
/// The groups (categories or themes) the library's hymns use, with counts; a group chosen lists
/// its hymns, and a hymn opens its page.
/// </summary>
public abstract class HymnGroupsPage : WorshipPage
{
    private readonly IHymnRepository _repository;
    private readonly Func<HymnEntity, string> _group;
    private readonly VerticalStackLayout _groups = new() { Spacing = 6 };
    private readonly VerticalStackLayout _hymns = new() { Spacing = 6 };
    private readonly Label _chosen = new();

    protected HymnGroupsPage(IHymnRepository repository, string title, Func<HymnEntity, string> group)
    {
        _repository = repository;
        _group = group;
        Title = title;
        var heading = new Label { Text = title };
        heading.SetDynamicResource(StyleProperty, "Heading");
        _chosen.SetDynamicResource(StyleProperty, "Eyebrow");
        Content = new ScrollView
        {
            Content = new VerticalStackLayout { Padding = 16, Spacing = 10, MaximumWidthRequest = 760, Children = { heading, _groups, _chosen, _hymns } }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        var hymns = HymnIsolation.Visible(await _repository.GetAllAsync()).ToArray();
        _groups.Clear();
        foreach (var group in hymns.GroupBy(_group).OrderBy(g => g.Key))
        {
            var button = new Button { Text = $"{group.Key} ({group.Count()})", MinimumHeightRequest = 44 };
            button.SetDynamicResource(StyleProperty, "SecondaryButton");
            button.Clicked += (_, _) => Show(group.Key, group);
            _groups.Add(button);
        }
    }

    private void Show(string name, IEnumerable<HymnEntity> hymns)
    {
        _chosen.Text = name.ToUpperInvariant();
        _hymns.Clear();
        foreach (var hymn in hymns)
        {
            var button = new Button { Text = $"{hymn.NumberDisplay} · {hymn.Title}", MinimumHeightRequest = 44 };
            button.Clicked += async (_, _) => await Shell.Current.GoToAsync($"HymnDetailPage?id={hymn.Id}");
            _hymns.Add(button);
        }
    }
}

public sealed class CategoriesPage(IHymnRepository repository)
    : HymnGroupsPage(repository, "Categories", hymn => hymn.Category.ToString());

public sealed class ThemesPage(IHymnRepository repository)
    : HymnGroupsPage(repository, "Themes", hymn => hymn.Theme.ToString());
