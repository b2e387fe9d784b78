namespace CyroLia.Services;

/// <summary>
/// The app's appearance: 0 follows the system, 1 is light, 2 is dark. The choice is kept in
/// Preferences and applied to the running app.
/// </summary>
public static class ReadingAppearance
{
    private const string Key = "appearance_theme";

    public static event EventHandler? Changed;

    public static int Theme => Preferences.Default.Get(Key, 0);

    public static void SetTheme(int theme)
    {
        if (theme is < 0 or > 2 || theme == Theme)
            return;
        Preferences.Default.Set(Key, theme);
        Apply();
        Changed?.Invoke(null, EventArgs.Empty);
    }

    public static void Apply()
    {
        if (Application.Current is { } app)
            app.UserAppTheme = Theme switch { 1 => AppTheme.Light, 2 => AppTheme.Dark, _ => AppTheme.Unspecified };
    }
}
