/*
 * Creates the main window, which opens on a welcome page whose callback swaps in the shell, and
 * reapplies reading appearance once the window has been created.
 */
using CyroLia.Services;
using CyroLia.Views;
using Microsoft.Maui.Devices;

namespace CyroLia;

public partial class App : Application
{
	public App()
	{
		InitializeComponent();
		ReadingAppearance.Apply();
	}

	protected override Window CreateWindow(IActivationState? activationState)
	{
		var window = new Window
		{
			Title = "Elohim Worship App - Your inter-denominational hymnal and Bible companion"
		};

		window.Page = new WelcomePage(() => window.Page = new AppShell());
		window.Created += (_, _) => ReadingAppearance.Apply();

		var display = DeviceDisplay.Current.MainDisplayInfo;
		// Pixels divided by density give device-independent units: a 2560-pixel display at density
		// 2 gives 1280, and 90% of that is 1152, which is under the 1180 cap.
		window.Width = Math.Min(1180d, display.Width / display.Density * 0.9);
		window.Height = Math.Min(860d, display.Height / display.Density * 0.9);
		window.MinimumWidth = 360d;
		window.MinimumHeight = 600d;

		return window;
	}
}
