/*
 * Shows a styled caption label above one replaceable input view, both in a vertical stack.
 */
namespace CyroLia.Controls;

/// <summary>A caption above an input such as a Picker.</summary>
public sealed class SelectField : ContentView
{
    private readonly Label _caption = new();
    private readonly VerticalStackLayout _layout = new() { Spacing = 4 };
    private View? _input;

    public SelectField()
    {
        _caption.SetDynamicResource(StyleProperty, "Caption");
        _layout.Add(_caption);
        Content = _layout;
    }

    public string Caption
    {
        get => _caption.Text;
        set => _caption.Text = value;
    }

    public View? Input
    {
        get => _input;
        set
        {
            // Removing the previous input first keeps the stack to the caption plus at most one
            // input; setting null leaves only the caption.
            if (_input is not null)
                _layout.Remove(_input);
            _input = value;
            if (value is not null)
                _layout.Add(value);
        }
    }
}
