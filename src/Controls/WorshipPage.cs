/*
 * Wraps each derived page's content in a control template whose grid puts a Back and Home button
 * row in an auto-sized top row and the page content in the remaining row. The template lambda
 * creates the buttons and stores the row and Back button in fields. Inset changes and
 * RefreshNavigation calls made before the template is built find those fields null and do nothing,
 * so the lambda applies the current inset and Back state itself once it runs. Both buttons hand
 * navigation to the current AppShell.
 */
namespace CyroLia.Controls;

/// <summary>
/// The app's base page: a Back and Home row above the page's own content, inset by
/// NavigationInset. Back follows the shell's page stack and tab history.
/// </summary>
public class WorshipPage : ContentPage
{
    public static readonly BindableProperty NavigationInsetProperty =
        BindableProperty.Create(nameof(NavigationInset), typeof(double), typeof(WorshipPage), 0d,
            propertyChanged: (page, _, inset) => ((WorshipPage)page).Inset((double)inset));

    private HorizontalStackLayout? _row;
    private Button? _back;

    public WorshipPage()
    {
        ControlTemplate = new ControlTemplate(() =>
        {
            _back = NavigationButton("‹ Back", "NavigationBack", shell => shell.ReturnBackAsync());
            _row = new HorizontalStackLayout { Spacing = 8, Children = { _back, NavigationButton("Home", "NavigationHome", shell => shell.ReturnHomeAsync()) } };
            // The inset may have been set before this row existed, when Inset found nothing to
            // change; applying it here keeps that value.
            Inset(NavigationInset);
            RefreshNavigation();
            var layout = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
            layout.Add(_row);
            layout.Add(new ContentPresenter(), 0, 1);
            return layout;
        });
    }

    public double NavigationInset
    {
        get => (double)GetValue(NavigationInsetProperty);
        set => SetValue(NavigationInsetProperty, value);
    }

    /// <summary>Back is enabled while the shell has a page or tab to return to.</summary>
    public void RefreshNavigation()
    {
        if (_back is not null)
            _back.IsEnabled = Shell.Current is AppShell shell && shell.CanReturn;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        RefreshNavigation();
    }

    private void Inset(double inset)
    {
        if (_row is not null)
            _row.Margin = new Thickness(inset, 6);
    }

    private static Button NavigationButton(string text, string id, Func<AppShell, Task> navigate)
    {
        var button = new Button { Text = text, AutomationId = id, MinimumHeightRequest = 40 };
        button.SetDynamicResource(StyleProperty, "SecondaryButton");
        button.Clicked += async (_, _) =>
        {
            // When the current shell is not an AppShell, the buttons do nothing.
            if (Shell.Current is AppShell shell)
                await navigate(shell);
        };
        return button;
    }
}
