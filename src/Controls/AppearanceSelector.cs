/*
 * Builds a row of three equal-width buttons that set the app theme through ReadingAppearance and
 * restyle themselves to mark the active choice. A button's position is its theme number, so the
 * tuple order, the grid column and Sync's list index must stay aligned.
 */
using CyroLia.Services;
using ASemanticProperties = Microsoft.Maui.Controls.SemanticProperties;

namespace CyroLia.Controls;

// System, light and dark choices; every loaded selector follows ReadingAppearance.Changed.
public sealed class AppearanceSelector : ContentView
{
    private readonly List<Button> _buttons = new();

    public AppearanceSelector()
    {
        var row = new Grid { ColumnSpacing = 8 };
        row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        foreach (var (label, mode) in new[] { ("System", 0), ("Light", 1), ("Dark", 2) })
        {
            var button = new Button { Text = label, AutomationId = "Appearance" + label, Padding = new Thickness(6, 12), MinimumHeightRequest = 48 };
            button.Clicked += (_, _) => ReadingAppearance.SetTheme(mode);
            _buttons.Add(button);
            row.Add(button, mode, 0);
        }
        Content = row;
        // Subscribing on Loaded and unsubscribing on Unloaded keeps the static event from holding
        // on to detached selectors, and Sync runs again because the theme may have changed in the
        // meantime.
        Loaded += (_, _) => { ReadingAppearance.Changed += OnChanged; Sync(); };
        Unloaded += (_, _) => ReadingAppearance.Changed -= OnChanged;
        Sync();
    }

    private void OnChanged(object sender, EventArgs e) => Sync();

    private void Sync()
    {
        for (var i = 0; i < _buttons.Count; i++)
        {
            // With Theme 2, only the Dark button gets the SelectedAppearance style and the ",
            // selected" suffix in its screen-reader description.
            var selected = ReadingAppearance.Theme == i;
            _buttons[i].SetDynamicResource(StyleProperty, selected ? "SelectedAppearance" : "SecondaryButton");
            ASemanticProperties.SetDescription(_buttons[i], _buttons[i].Text + " appearance"
                + (selected ? ", selected" : ""));
            ASemanticProperties.SetHint(_buttons[i], i == 0
                ? "Follow the device light or dark setting"
                : "Use " + _buttons[i].Text.ToLowerInvariant() + " appearance throughout the app");
        }
    }
}
