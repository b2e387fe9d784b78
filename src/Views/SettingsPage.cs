using CyroLia.Controls;
using CyroLia.Infrastructure.Database;
using CyroLia.Services;

namespace CyroLia.Views;

/// <summary>
/// Settings: appearance, the saved hymn, the welcome animation, and community membership.
/// </summary>
public sealed class SettingsPage : WorshipPage
{
    private readonly IHymnRepository _repository;
    private readonly CommunityClient _community;
    private readonly Button _savedHymn = new() { MinimumHeightRequest = 48 };
    private readonly Label _member = new();
    private readonly Entry _email = new() { Placeholder = "Email", Keyboard = Keyboard.Email };
    private readonly Entry _password = new() { Placeholder = "Password", IsPassword = true };

    public SettingsPage(IHymnRepository repository, CommunityClient community)
    {
        _repository = repository;
        _community = community;
        Title = "Settings";
        var motion = new Switch { IsToggled = Preferences.Default.Get("welcome_motion", true) };
        motion.Toggled += (_, e) => Preferences.Default.Set("welcome_motion", e.Value);
        _savedHymn.Clicked += async (_, _) => await Shell.Current.GoToAsync($"HymnDetailPage?id={Preferences.Default.Get("saved_hymn", 0)}");
        var signIn = new Button { Text = "Sign in", MinimumHeightRequest = 48 };
        signIn.Clicked += async (_, _) => await MemberAsync(() => _community.SignInAsync(_email.Text ?? "", _password.Text ?? ""));
        var signOut = new Button { Text = "Sign out", MinimumHeightRequest = 48 };
        signOut.SetDynamicResource(StyleProperty, "SecondaryButton");
        signOut.Clicked += async (_, _) => await MemberAsync(_community.SignOutAsync);
        _member.SetDynamicResource(StyleProperty, "Caption");

        var heading = new Label { Text = "Settings" };
        heading.SetDynamicResource(StyleProperty, "Heading");
        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16, Spacing = 10, MaximumWidthRequest = 760,
                Children =
                {
                    heading, Section("APPEARANCE"), new AppearanceSelector(), new ReadingToolbar(),
                    Section("SAVED HYMN"), _savedHymn,
                    Section("WELCOME"), new HorizontalStackLayout { Spacing = 10, Children = { new Label { Text = "Welcome animation", VerticalOptions = LayoutOptions.Center }, motion } },
                    Section("COMMUNITY MEMBERSHIP"), _member, _email, _password,
                    new HorizontalStackLayout { Spacing = 8, Children = { signIn, signOut } }
                }
            }
        };
    }

    private static Label Section(string text)
    {
        var label = new Label { Text = text, Margin = new Thickness(0, 12, 0, 0) };
        label.SetDynamicResource(StyleProperty, "Eyebrow");
        return label;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        var saved = await _repository.GetByIdAsync(Preferences.Default.Get("saved_hymn", 0));
        _savedHymn.Text = saved is null ? "No hymn saved yet" : $"Open saved hymn: {saved.Title}";
        _savedHymn.IsEnabled = saved is not null;
        await MemberAsync(() => Task.CompletedTask);
    }

    /// <summary>Runs a membership action, then shows who is signed in, or the action's error.</summary>
    private async Task MemberAsync(Func<Task> action)
    {
        string? error = null;
        try
        {
            await action();
        }
        catch (Exception exception)
        {
            error = exception.Message;
        }
        var session = await _community.CurrentSessionAsync();
        _member.Text = error ?? (session is null ? "Not signed in."
            : $"Signed in as {session.Profile.Email} · {(session.Profile.IsAppManager ? "AppManager" : "Member")}");
        _password.Text = "";
    }
}
