/*
 * Lets the reader step the shared reading text size down or up by 2 points, held between 14 and
 * 30. The size is saved in Preferences and written into the application's "ReadingFontSize"
 * resource, so every element that uses that resource resizes. Each toolbar shows the size through
 * a private property bound to the same resource, so a change made in one toolbar updates the label
 * of every other. IsCompact hides the caption.
 */
namespace CyroLia.Controls;

/// <summary>
/// Smaller and larger reading text for hymn stanzas and Bible verses, which take their size from
/// the "ReadingFontSize" resource; the size is kept in Preferences.
/// </summary>
public sealed class ReadingToolbar : ContentView
{
    public const string SizeKey = "reading_font_size";
    public const double MinimumSize = 14, MaximumSize = 30, DefaultSize = 18;

    public static readonly BindableProperty IsCompactProperty =
        BindableProperty.Create(nameof(IsCompact), typeof(bool), typeof(ReadingToolbar), false,
            propertyChanged: (toolbar, _, compact) => ((ReadingToolbar)toolbar)._caption.IsVisible = !(bool)compact);

    // The size shown follows the reading size resource, which any toolbar may change.
    private static readonly BindableProperty ShownSizeProperty =
        BindableProperty.Create("ShownSize", typeof(double), typeof(ReadingToolbar), DefaultSize,
            propertyChanged: (toolbar, _, size) => ((ReadingToolbar)toolbar)._size.Text = $"{size:0} pt");

    private readonly Label _caption = new() { Text = "Text options apply to hymns and Bible chapters" };
    private readonly Label _size = new() { VerticalOptions = LayoutOptions.Center };

    public ReadingToolbar()
    {
        _caption.SetDynamicResource(StyleProperty, "Caption");
        var smaller = new Button { Text = "A−", AutomationId = "ReadingSmaller", MinimumHeightRequest = 40 };
        var larger = new Button { Text = "A+", AutomationId = "ReadingLarger", MinimumHeightRequest = 40 };
        smaller.SetDynamicResource(StyleProperty, "SecondaryButton");
        larger.SetDynamicResource(StyleProperty, "SecondaryButton");
        SemanticProperties.SetDescription(smaller, "Smaller reading text");
        SemanticProperties.SetDescription(larger, "Larger reading text");
        smaller.Clicked += (_, _) => Apply(Size - 2);
        larger.Clicked += (_, _) => Apply(Size + 2);
        Content = new VerticalStackLayout
        {
            Spacing = 4,
            Children = { _caption, new HorizontalStackLayout { Spacing = 8, Children = { smaller, larger, _size } } }
        };
        // Applying the stored size on construction writes the clamped value back to Preferences
        // and the resource, so the resource already holds the saved size.
        Apply(Size);
        // Binding ShownSize after Apply keeps this label tracking later changes made by any
        // toolbar.
        SetDynamicResource(ShownSizeProperty, "ReadingFontSize");
    }

    public bool IsCompact
    {
        get => (bool)GetValue(IsCompactProperty);
        set => SetValue(IsCompactProperty, value);
    }

    /// <summary>
    /// Read from Preferences on each access; 18 when nothing has been saved yet.
    /// </summary>
    public static double Size => Preferences.Default.Get(SizeKey, DefaultSize);

    private void Apply(double size)
    {
        // Keeps each step in range: at 30, A+ asks for 32 and stays at 30; a saved 15 stepped down
        // asks for 13 and becomes 14.
        size = Math.Clamp(size, MinimumSize, MaximumSize);
        Preferences.Default.Set(SizeKey, size);
        // Without a running application, only the preference and this toolbar's label change.
        if (Application.Current is { } app)
            app.Resources["ReadingFontSize"] = size;
        _size.Text = $"{size:0} pt";
    }
}
