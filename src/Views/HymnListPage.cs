using CyroLia.Controls;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;
using CyroLia.ViewModels;

namespace CyroLia.Views;

/// <summary>The hymn library: search, add, and each hymn's page, edit and delete.</summary>
public sealed class HymnListPage : WorshipPage
{
    private readonly HymnListViewModel _viewModel;

    public HymnListPage(HymnListViewModel viewModel)
    {
        BindingContext = _viewModel = viewModel;
        Title = "Hymns";
        var heading = new Label { Text = "Hymn library" };
        heading.SetDynamicResource(StyleProperty, "Heading");
        var search = new HymnSearchBar { Placeholder = "Search titles, lyrics or scripture", AutomationId = "HymnSearch" };
        search.SetBinding(SearchBar.TextProperty, nameof(HymnListViewModel.SearchText));
        search.SetBinding(SearchBar.SearchCommandProperty, nameof(HymnListViewModel.SearchCommand));
        var add = new Button { Text = "Add hymn", MinimumHeightRequest = 48 };
        add.SetBinding(Button.CommandProperty, nameof(HymnListViewModel.AddHymnCommand));

        var hymns = new VerticalStackLayout { Spacing = 8 };
        BindableLayout.SetItemTemplate(hymns, new DataTemplate(HymnRow));
        hymns.SetBinding(BindableLayout.ItemsSourceProperty, nameof(HymnListViewModel.Hymns));

        var onlineHeading = new Label { Text = "Online at getrhema.net" };
        onlineHeading.SetDynamicResource(StyleProperty, "Eyebrow");
        var online = new VerticalStackLayout { Spacing = 6, Children = { onlineHeading } };
        var references = new VerticalStackLayout { Spacing = 6 };
        BindableLayout.SetItemTemplate(references, new DataTemplate(() =>
        {
            var link = new Button { MinimumHeightRequest = 44 };
            link.SetDynamicResource(StyleProperty, "SecondaryButton");
            link.SetBinding(Button.TextProperty, nameof(RccgOnlineReference.Caption), stringFormat: "{0} ↗");
            link.SetBinding(Button.CommandProperty, new Binding(nameof(HymnListViewModel.OpenReferenceCommand), source: _viewModel));
            link.SetBinding(Button.CommandParameterProperty, ".");
            return link;
        }));
        references.SetBinding(BindableLayout.ItemsSourceProperty, nameof(HymnListViewModel.OnlineReferences));
        online.Add(references);
        online.SetBinding(IsVisibleProperty, nameof(HymnListViewModel.HasOnlineReferences));

        var from = new Entry { Placeholder = "From no.", Keyboard = Keyboard.Numeric, WidthRequest = 100 };
        var to = new Entry { Placeholder = "To no.", Keyboard = Keyboard.Numeric, WidthRequest = 100 };
        from.SetBinding(Entry.TextProperty, nameof(HymnListViewModel.ExportFrom));
        to.SetBinding(Entry.TextProperty, nameof(HymnListViewModel.ExportTo));
        var export = new Button { Text = "Export PDF", MinimumHeightRequest = 44 };
        export.SetDynamicResource(StyleProperty, "SecondaryButton");
        export.SetBinding(Button.CommandProperty, nameof(HymnListViewModel.ExportCommand));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16, Spacing = 10, MaximumWidthRequest = 760,
                Children = { heading, search, add, new HorizontalStackLayout { Spacing = 8, Children = { from, to, export } }, hymns, online }
            }
        };
    }

    private View HymnRow()
    {
        var number = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        number.SetBinding(Label.TextProperty, nameof(HymnEntity.NumberDisplay));
        var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 17 };
        title.SetBinding(Label.TextProperty, nameof(HymnEntity.Title));
        var caption = new Label();
        caption.SetDynamicResource(StyleProperty, "Caption");
        caption.SetBinding(Label.TextProperty, nameof(HymnEntity.LibraryCaption));
        var edit = RowButton("Edit", nameof(HymnListViewModel.EditHymnCommand));
        var delete = RowButton("Delete", nameof(HymnListViewModel.DeleteHymnCommand));
        var row = new Grid { ColumnSpacing = 10, ColumnDefinitions = { new(GridLength.Auto), new(GridLength.Star), new(GridLength.Auto), new(GridLength.Auto) } };
        row.Add(number);
        row.Add(new VerticalStackLayout { Spacing = 2, Children = { title, caption } }, 1);
        row.Add(edit, 2);
        row.Add(delete, 3);
        var open = new TapGestureRecognizer();
        open.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(HymnListViewModel.OpenHymnCommand), source: _viewModel));
        open.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        row.GestureRecognizers.Add(open);
        return new Border { Padding = 10, Content = row };
    }

    private Button RowButton(string text, string command)
    {
        var button = new Button { Text = text, MinimumHeightRequest = 40 };
        button.SetDynamicResource(StyleProperty, "SecondaryButton");
        button.SetBinding(Button.CommandProperty, new Binding(command, source: _viewModel));
        button.SetBinding(Button.CommandParameterProperty, ".");
        return button;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.LoadAsync();
    }
}
