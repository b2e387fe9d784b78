using CyroLia.Views;
using MauiHost;

namespace CyroLia.Tests;

/// <summary>Starts the app as the start program does and drives its screens.</summary>
internal static class AppHarness
{
    // Enters the app as "Enter the app" does, or by a key press on the window.
    public static async Task<(Window Window, AppShell Shell)> StartAsync(string? folder = null, bool byKey = false)
    {
        HostStandIn.Start(folder ?? Directory.CreateTempSubdirectory("cyrolia-app-").FullName);
        var window = HostStandIn.OpenWindow(MauiProgram.CreateMauiApp());
        Assert.IsType<WelcomePage>(window.Page);
        if (byKey)
            ((Microsoft.UI.Xaml.Window)window.Handler!.PlatformView!).Content!.PressKey();
        else
            HostStandIn.Find<Button>(window, button => button.AutomationId == "WelcomeContinue").SendClicked();
        await HostStandIn.WaitUntil(() => window.Page is AppShell shell
            && ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).Page is MainPage home
            && HostStandIn.Describe(home).Any(text => text.EndsWith(" in your library")));
        return (window, (AppShell)window.Page!);
    }

    public static async Task<T> GoToAsync<T>(this Shell shell, string route) where T : Page
    {
        await shell.GoToAsync(route);
        await HostStandIn.WaitUntil(() => shell.CurrentPage is T);
        return (T)shell.CurrentPage;
    }

    public static void Click(Element root, string text) =>
        HostStandIn.Find<Button>(root, button => button.Text == text && button.IsEnabled).SendClicked();

    public static Task Shows(Element root, string text) =>
        HostStandIn.WaitUntil(() => HostStandIn.Describe(root).Contains(text));
}
