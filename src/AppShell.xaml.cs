/*
 * Shell that registers the detail routes and handles back navigation itself. A back request first
 * pops pushed pages. Otherwise it returns to the previous tab, which is recorded in a tab history
 * after each navigation, and falls back to the main page. The system back button goes through the
 * same logic. After loading, a support reminder modal may be shown once and can forward a chosen
 * amount to the support tab.
 */
using CyroLia.Controls;
using CyroLia.Models;
using CyroLia.Services;
using CyroLia.Views;

namespace CyroLia;

public partial class AppShell : Shell
{
	private readonly TabNavigationHistory _tabHistory = new TabNavigationHistory();
	private bool _returning;
	private bool _supportReminderChecked;

	public AppShell()
	{
		InitializeComponent();
		Loaded += OnShellLoaded;

		Routing.RegisterRoute("AddHymnPage", typeof(AddHymnPage));
		Routing.RegisterRoute("HymnDetailPage", typeof(HymnDetailPage));
		Routing.RegisterRoute("CategoriesPage", typeof(CategoriesPage));
		Routing.RegisterRoute("ThemesPage", typeof(ThemesPage));
		Routing.RegisterRoute("EditHymnPage", typeof(EditHymnPage));
		Routing.RegisterRoute("AboutPage", typeof(AboutPage));

		Navigated += (_, args) =>
		{
			// Drops the query string and takes the first path segment that names one of the five
			// tab routes; navigations without one are not recorded.
			var tabRoute = args.Current.Location.OriginalString
				.Split('?')[0]
				.Split('/')
				.FirstOrDefault(segment => segment is "MainPage" or "hymns" or "bible" or "support" or "settings");

			if (tabRoute != null)
			{
				_tabHistory.Record(tabRoute);
			}

			if (CurrentPage is WorshipPage worshipPage)
			{
				worshipPage.RefreshNavigation();
			}
		};
	}

	public bool CanReturn => CurrentPage?.Navigation.NavigationStack.Count > 1 || _tabHistory.HasPrevious;

	private async void OnShellLoaded(object? sender, EventArgs e)
	{
		if (_supportReminderChecked)
		{
			return;
		}

		// Set before any await, so a later Loaded event never shows the reminder again.
		_supportReminderChecked = true;

		if (!SupportReminder.ShouldShow)
		{
			return;
		}

		try
		{
			await Navigation.PushModalAsync(new SupportReminderPage(async amount =>
			{
				await Navigation.PopModalAsync();

				if (amount.HasValue)
				{
					try
					{
						await GoToAsync("//support?amount=" + amount.Value);
					}
					catch
					{
						await DisplayAlertAsync("Support", "You can open Support from the main navigation whenever you are ready.", "Continue");
					}
				}
			}));
		}
		catch
		{
		}
	}

	public async Task ReturnBackAsync()
	{
		if (_returning)
		{
			return;
		}

		// While a navigation is in progress, further calls such as repeated back presses return at
		// once.
		_returning = true;

		try
		{
			if (CurrentPage?.Navigation.NavigationStack.Count > 1)
			{
				await GoToAsync("..");
				return;
			}

			var current = _tabHistory.Current;
			var target = _tabHistory.HasPrevious ? _tabHistory.TakePrevious() : "MainPage";

			try
			{
				await GoToAsync("//" + target);
			}
			catch
			{
				// Records the tab that was current again, so the history still ends on the tab
				// being shown, then rethrows to the caller.
				_tabHistory.Record(current);
				throw;
			}
		}
		finally
		{
			_returning = false;
		}
	}

	public Task ReturnHomeAsync()
	{
		return GoToAsync("//MainPage");
	}

	protected override bool OnBackButtonPressed()
	{
		if (CurrentPage?.Navigation.NavigationStack.Count > 1)
		{
			return base.OnBackButtonPressed();
		}

		// Returning true consumes the press. Only on the main page with no history does the
		// platform handle it.
		if (CanReturn || CurrentPage is not MainPage)
		{
			_ = HandleSystemBackAsync();
			return true;
		}

		return base.OnBackButtonPressed();
	}

	private async Task HandleSystemBackAsync()
	{
		try
		{
			await ReturnBackAsync();
		}
		catch (Exception)
		{
			var page = CurrentPage;
			if (page != null)
			{
				await page.DisplayAlertAsync("Unable to return", "Please choose a view from the main navigation.", "OK");
			}
		}
	}
}
