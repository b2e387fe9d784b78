using CyroLia.Controls;
using CyroLia.Services;

namespace CyroLia.Views;

/// <summary>Support: the amounts the reminder offers; the "amount" query preselects one.</summary>
[QueryProperty(nameof(Amount), "amount")]
public sealed class SupportPage : WorshipPage
{
    private readonly Label _selected = new();

    public SupportPage()
    {
        Title = "Support";
        var heading = new Label { Text = "Support" };
        heading.SetDynamicResource(StyleProperty, "Heading");
        Content = new ScrollView
        {
            Content = new VerticalStackLayout { Padding = 16, Spacing = 10, MaximumWidthRequest = 760, Children = { heading, _selected } }
        };
    }

    public int? SelectedAmount { get; private set; }

    public string Amount
    {
        set
        {
            SelectedAmount = int.TryParse(value, out var amount) && SupportReminder.Amounts.Contains(amount) ? amount : null;
            _selected.Text = SelectedAmount is { } chosen ? $"Selected: ${chosen}" : "";
        }
    }
}
