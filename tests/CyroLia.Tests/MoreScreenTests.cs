/*
 * Drives the running app's pages through AppHarness and HostStandIn. Tests navigate shell routes,
 * set pickers and entries, click controls by their text and wait for displayed text, alerts,
 * shared files or launched links. Bible chapters come through the test server, and the community
 * tests point the app at the shared community server fixture before starting it. A test that
 * restarts the app with the same folder checks what persists across runs.
 */
using CyroLia.Models;
using CyroLia.Services;
using CyroLia.ViewModels;
using CyroLia.Views;
using MauiHost;
using Server = BibleTextServer.BibleTextServer;

namespace CyroLia.Tests;

public class MoreScreenTests(CommunityServerFixture server) : IClassFixture<CommunityServerFixture>
{
    [Fact]
    public async Task BibleScreenReadsSearchesAndOpensAHit()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var bible = await shell.GoToAsync<BiblePage>("//bible");
        // The Bible page opens on Psalms 23 in WEB.
        await AppHarness.Shows(bible, "1 Yahweh is my shepherd; I shall lack nothing.");
        // Chapters read through the start's network, from bible-api.com (WEB), GetBible (YLT) and HelloAO (BSB, with
        // its notes); a new book or translation reads its first chapter, even when chapter 1 was selected.
        Picker Choice(string title) => HostStandIn.Find<Picker>(bible, p => p.Title == title);
        // Book number 19 in the server's numbering is Psalms, so chapter 24 shows the server's
        // text for Psalms 24:1.
        Choice("Chapter").SelectedItem = 24;
        await AppHarness.Shows(bible, "1 " + Server.VerseText(19, 24, 1));
        // Changing the translation resets the reader to chapter 1 of the same book.
        Choice("Translation").SelectedItem = BibleTranslation.Available.Single(t => t.Id == "ylt");
        await AppHarness.Shows(bible, "1 " + Server.VerseText(19, 1, 1));
        // The index is zero-based, so index 42 is book 43 (John), which opens at chapter 1.
        Choice("Book").SelectedIndex = 42;
        await AppHarness.Shows(bible, "1 " + Server.VerseText(43, 1, 1));
        Choice("Translation").SelectedItem = BibleTranslation.Available.Single(t => t.Id == "BSB");
        // BSB shows its footnote as a "Note:" line under the chapter.
        await AppHarness.Shows(bible, "Note: " + Server.Footnote(43, 1));

        // Mixed case in the query must still match, because the search ignores case.
        HostStandIn.Find<Entry>(bible, e => e.Placeholder == "Words to search for").Text = "the BEGINNING";
        AppHarness.Click(bible, "Search");
        // There are 718 matches in total, but the summary reports that only the first 500 are
        // listed.
        await HostStandIn.WaitUntil(() => HostStandIn.Describe(bible).Any(t => t.StartsWith("718 matches in 1 of 1 resources · the first 500 shown")));
        const string hit = "Genesis 1:3 · WEB — In the beginning was the Word, and the Word was with God.";
        // The listed rows are capped at exactly 500 hits, each labelled with the WEB translation.
        await HostStandIn.WaitUntil(() => HostStandIn.Describe(bible).Count(t => t.Contains(" · WEB — ")) == 500);
        // Clicking a hit opens its chapter (Genesis 1) and shows verse 3.
        AppHarness.Click(bible, hit);
        await AppHarness.Shows(bible, "3 In the beginning was the Word, and the Word was with God.");
        await AppHarness.Shows(bible, "Genesis 1");

        // A second search runs as the first did.
        HostStandIn.Find<Entry>(bible, e => e.Placeholder == "Words to search for").Text = "shepherd";
        AppHarness.Click(bible, "Search");
        // The second query gets its own count, so the earlier search left no state that blocks
        // another run.
        await HostStandIn.WaitUntil(() => HostStandIn.Describe(bible).Any(t => t.StartsWith("713 matches in 1 of 1 resources")));
    }

    [Fact]
    public async Task HymnsAndAPassageAreSharedAsPdfFiles()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var list = await shell.GoToAsync<HymnListPage>("//hymns");
        var hymns = (HymnListViewModel)list.BindingContext;
        // Waits for the six seeded hymns to load before choosing a range.
        await HostStandIn.WaitUntil(() => hymns.Hymns.Count == 6);
        (hymns.ExportFrom, hymns.ExportTo) = ("5", "2");
        AppHarness.Click(list, "Export PDF");
        await HostStandIn.WaitUntil(() => HostStandIn.Alerts.Any(a => a.StartsWith("Export PDF: Enter a positive hymn number From and To")));
        (hymns.ExportFrom, hymns.ExportTo) = ("1", "2");
        AppHarness.Click(list, "Export PDF");
        // One shared file means the range 1 to 2 was exported.
        await HostStandIn.WaitUntil(() => HostStandIn.Shared.Count == 1);

        var bible = await shell.GoToAsync<BiblePage>("//bible");
        await AppHarness.Shows(bible, "Psalms 23");
        // Exports verses 2 to 4 of the Psalms 23 chapter the reader opens on.
        HostStandIn.Find<Entry>(bible, e => e.Placeholder == "From verse").Text = "2";
        HostStandIn.Find<Entry>(bible, e => e.Placeholder == "To verse").Text = "4";
        AppHarness.Click(bible, "Export PDF");
        await HostStandIn.WaitUntil(() => HostStandIn.Shared.Count == 2);

        var files = HostStandIn.Shared.Cast<ShareFileRequest>().Select(r => r.File!.FullPath).ToArray();
        // Each shared file must begin with the PDF header "%PDF".
        Assert.All(files, file => Assert.Equal("%PDF", File.ReadAllText(file)[..4]));
        // The passage file name uses the chapter, the verse range and an en dash: "Psalms
        // 23.2–4.pdf".
        Assert.EndsWith("Psalms 23.2–4.pdf", files[1]);
    }

    [Fact]
    public async Task SuggestionsAreSentOrRefusedForTheirLocation()
    {
        // Must be set before StartAsync so the app's community client uses the fixture's address.
        Environment.SetEnvironmentVariable(CommunityClient.AddressVariable, server.Server.Urls.Single());
        var (_, shell) = await AppHarness.StartAsync();
        // Signs in as the Member bob, since a suggestion only needs a signed-in member.
        await MemberAccess.Client.SignInAsync("bob@example.org", "peace");
        var hymn = (await MauiProgram.Services!.GetRequiredService<Infrastructure.Database.IHymnRepository>().GetAllAsync()).Single(h => h.Title == "Doxology");
        var page = await shell.GoToAsync<HymnDetailPage>($"HymnDetailPage?id={hymn.Id}");
        await AppHarness.Shows(page, "Doxology");
        // The toolbar item is cast to IMenuItemController so Activate can trigger it as a tap
        // would.
        var suggest = (IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Suggest a correction");

        HostStandIn.Answer("1", "5", "Wording", "Amen is sung twice");
        suggest.Activate();
        await HostStandIn.WaitUntil(() => HostStandIn.Alerts.Contains("Suggestion sent: Thank you. An AppManager will review it. [OK]"));
        Assert.Contains(server.Inbox.Suggestions, s => s.Suggestion is { HymnKey: "starter:3", Stanza: 1, Line: 5, Comment: "Amen is sung twice" });

        // An empty line answer sends no line, and stanza 2 does not exist in this hymn, so the
        // alert refuses it.
        HostStandIn.Answer("2", "", "Spelling", "No such stanza");
        suggest.Activate();
        await HostStandIn.WaitUntil(() => HostStandIn.Alerts.Contains("Suggest a correction: This hymn has no stanza 2. Check the stanza and line numbers. [OK]"));
    }

    [Fact]
    public async Task SettingsKeepAppearanceReopenTheSavedHymnAndSignInAndOut()
    {
        Environment.SetEnvironmentVariable(CommunityClient.AddressVariable, server.Server.Urls.Single());
        // Keeps one folder so that the restart at the end reads the same preferences.
        var folder = Directory.CreateTempSubdirectory("cyrolia-app-").FullName;
        var (_, shell) = await AppHarness.StartAsync(folder);
        var hymn = (await MauiProgram.Services!.GetRequiredService<Infrastructure.Database.IHymnRepository>().GetAllAsync()).Single(h => h.Title == "Doxology");
        // Stores the Doxology's id as the saved hymn, which Settings then offers to reopen by
        // title.
        Preferences.Default.Set("saved_hymn", hymn.Id);
        var settings = await shell.GoToAsync<SettingsPage>("//settings");

        AppHarness.Click(settings, "Dark");
        // The theme changes at once, before any restart.
        Assert.Equal(AppTheme.Dark, Application.Current!.UserAppTheme);
        HostStandIn.Find<Entry>(settings, e => e.Placeholder == "Email").Text = "ann@example.org";
        HostStandIn.Find<Entry>(settings, e => e.Placeholder == "Password").Text = "grace";
        AppHarness.Click(settings, "Sign in");
        await AppHarness.Shows(settings, "Signed in as ann@example.org · AppManager");
        AppHarness.Click(settings, "Sign out");
        await AppHarness.Shows(settings, "Not signed in.");

        AppHarness.Click(settings, "Open saved hymn: Doxology");
        await HostStandIn.WaitUntil(() => shell.CurrentPage is HymnDetailPage);
        await AppHarness.Shows(shell.CurrentPage, "Doxology");

        // Restarting on the same folder must bring the Dark theme back from storage.
        await AppHarness.StartAsync(folder);
        Assert.Equal(AppTheme.Dark, Application.Current!.UserAppTheme);
    }

    [Fact]
    public async Task SupportPreselectsTheAmountAndOpensTheGivingLink()
    {
        var (_, shell) = await AppHarness.StartAsync();
        // The amount query parameter preselects that amount on the page.
        var support = await shell.GoToAsync<SupportPage>("//support?amount=25");
        await AppHarness.Shows(support, "Selected: $25");

        AppHarness.Click(support, "Give");
        await HostStandIn.WaitUntil(() => HostStandIn.Launched.Count == 1);
        // Launched records each link the app opened, and Give must open only the giving link.
        Assert.Equal(SupportPage.GivingLink, HostStandIn.Launched[0].ToString());
    }

    [Fact]
    public async Task GlobalReferenceFindsHymnsAndGeneralEntriesAndShowsPackagedText()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var about = await shell.GoToAsync<AboutPage>("AboutPage");
        AppHarness.Click(about, "Global reference");
        await HostStandIn.WaitUntil(() => shell.CurrentPage is GlobalReferencePage);
        var page = shell.CurrentPage;

        // Words in the query may come in any order and match the hymn's title and author.
        HostStandIn.Find<SearchBar>(page, _ => true).Text = "amazing newton";
        await AppHarness.Shows(page, "1 · Amazing Grace · Shared / interdenominational · English");
        // Narrows the list to one category before searching for the licence entry.
        HostStandIn.Find<Picker>(page, p => p.Title == "Category").SelectedItem = "Music & app";
        HostStandIn.Find<SearchBar>(page, _ => true).Text = "licence";
        AppHarness.Click(page, "Source Serif 4 licence · Adobe · reading typeface");
        // Opening the entry shows the licence text packaged with the app.
        await HostStandIn.WaitUntil(() => HostStandIn.Describe(page).Any(t => t.Contains("SIL Open Font License, Version 1.1")));
    }
}
