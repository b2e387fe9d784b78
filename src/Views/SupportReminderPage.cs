using CyroLia.Services;

namespace CyroLia.Views;

/// <summary>A gentle reminder, shown modally: a few amounts, or "Not now".</summary>
public sealed class SupportReminderPage : ContentPage
{
    public SupportReminderPage(Func<int?, Task> choose)
    {
        Title = "Support";
        var heading = new Label { Text = "Keep the library growing" };
        heading.SetDynamicResource(StyleProperty, "Heading");
        var layout = new VerticalStackLayout
        {
            Padding = 24, Spacing = 12, MaximumWidthRequest = 480, VerticalOptions = LayoutOptions.Center,
            Children =
            {
                heading,
                new Label { Text = "Your gift helps keep hymns, Bible reading and new features free for every church.", LineHeight = 1.3 }
            }
        };
        foreach (var amount in SupportReminder.Amounts)
        {
            var give = new Button { Text = $"Give ${amount}", MinimumHeightRequest = 48 };
            give.Clicked += async (_, _) => await choose(amount);
            layout.Add(give);
        }
        var later = new Button { Text = "Not now", MinimumHeightRequest = 48 };
        later.SetDynamicResource(StyleProperty, "SecondaryButton");
        later.Clicked += async (_, _) => await choose(null);
        layout.Add(later);
        Content = new ScrollView { Content = layout };
    }
}
