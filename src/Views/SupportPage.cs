using CyroLia.Controls;
using CyroLia.Services;

namespace CyroLia.Views;

/// <summary>
/// Support: the amounts the reminder offers, the "amount" query preselecting one; giving opens the
/// giving link.
/// </summary>
[QueryProperty(nameof(Amount), "amount")]
public sealed class SupportPage : WorshipPage
{
    public const string GivingLink = "https://www.northwind-works.example/";

    private readonly Label _selected = new();
    private readonly List<Button> _amounts = [];

    public SupportPage()
    {
        Title = "Support";
        var heading = new Label { Text = "Support" };
        heading.SetDynamicResource(StyleProperty, "Heading");
        var layout = new VerticalStackLayout
        {
            Padding = 16, Spacing = 10, MaximumWidthRequest = 760,
            Children = { heading, new Label { Text = "Your gift keeps hymns, Bible reading and new features free for every church.", LineHeight = 1.3 } }
        };
        foreach (var amount in SupportReminder.Amounts)
        {
            var button = new Button { Text = $"${amount}", MinimumHeightRequest = 48 };
            button.Clicked += (_, _) => Select(amount);
            _amounts.Add(button);
            layout.Add(button);
        }
        var give = new Button { Text = "Give", MinimumHeightRequest = 48 };
        give.Clicked += async (_, _) =>
        {
            if (!await Launcher.Default.TryOpenAsync(new Uri(GivingLink)))
                await DisplayAlertAsync("Give", $"Please open {GivingLink} in your browser.", "Close");
        };
        layout.Add(_selected);
        layout.Add(give);
        Content = new ScrollView { Content = layout };
        Select(null);
    }

    public int? SelectedAmount { get; private set; }

    public string Amount
    {
        set => Select(int.TryParse(value, out var amount) && SupportReminder.Amounts.Contains(amount) ? amount : null);
    }

    private void Select(int? amount)
    {
        SelectedAmount = amount;
        for (var i = 0; i < _amounts.Count; i++)
            _amounts[i].SetDynamicResource(StyleProperty, SupportReminder.Amounts[i] == amount ? "SelectedAppearance" : "SecondaryButton");
        _selected.Text = amount is { } chosen ? $"Selected: ${chosen}" : "Choose an amount, or give any amount on the giving page.";
    }
}
