// The app's start on this machine, doing the platform host's part only: it starts the host stand-in
// over a data folder (the first argument, else the user's local application data), builds the app
// through MauiProgram.CreateMauiApp(), opens its window, prints the welcome screen, enters the app
// as "Enter the app" does, and prints the shell's tabs and the Home page.
using CyroLia;
using MauiHost;

HostStandIn.Start(args.FirstOrDefault()
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyroLia"));
var window = HostStandIn.OpenWindow(MauiProgram.CreateMauiApp());
Print(window.Title ?? "", window);

var enter = HostStandIn.Find<Button>(window, button => button.AutomationId == "WelcomeContinue");
enter.SendClicked();
await HostStandIn.WaitUntil(() => window.Page is Shell);
var shell = (Shell)window.Page!;
Console.WriteLine("Tabs: " + string.Join(" | ", shell.Items.SelectMany(item => item.Items).Select(tab => tab.Title)));
// The Home tab's page; a modal page such as the support reminder may be shown above it.
var home = (IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem;
await HostStandIn.WaitUntil(() => home.Page is { } page && HostStandIn.Describe(page).Any(text => text.EndsWith(" in your library")));
Print("Home", home.Page);
foreach (var modal in window.Navigation.ModalStack)
    Print(modal.Title, modal);

static void Print(string heading, Element screen)
{
    Console.WriteLine($"== {heading}");
    foreach (var text in HostStandIn.Describe(screen))
        Console.WriteLine("   " + text.ReplaceLineEndings(" "));
}
