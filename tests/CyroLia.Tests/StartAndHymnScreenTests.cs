/*
 * Exercises the app end to end. AppHarness starts it and returns a window and its Shell.
 * HostStandIn records alerts, launched links, shares, speech and queued file picks, answers
 * prompts, and polls with WaitUntil. Each test moves by Shell routes, commands or clicks on
 * visible text, then checks view-model state, the hymn repository, Preferences or the community
 * server fixture's inbox. Several tests expect the six seeded hymns right after StartAsync.
 */
using CyroLia.Controls;
using CyroLia.Infrastructure.Database;
using CyroLia.Models;
using CyroLia.ViewModels;
using CyroLia.Views;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;

namespace CyroLia.Tests;

/// <summary>
/// xUnit builds one CommunityServerFixture for the whole class. Tests that send or check hymns take
/// its address from Server.Urls and read what it received from Inbox.
/// </summary>
public class StartAndHymnScreenTests(CommunityServerFixture server) : IClassFixture<CommunityServerFixture>
{
    /// <summary>
    /// Resolved from the app's service provider on every access, so it only works once
    /// AppHarness.StartAsync has set MauiProgram.Services.
    /// </summary>
    private static IHymnRepository Repository => MauiProgram.Services!.GetRequiredService<IHymnRepository>();

    private static async Task<(HymnDetailPage Page, HymnDetailViewModel Model)> OpenHymnAsync(Shell shell, string title)
    {
        // Single needs exactly one hymn with this exact title and throws on none or on duplicates.
        var id = (await Repository.GetAllAsync()).Single(h => h.Title == title).Id;
        // The hymn is passed by its database id as a query parameter, not by its title.
        var page = await shell.GoToAsync<HymnDetailPage>($"HymnDetailPage?id={id}");
        var model = (HymnDetailViewModel)page.BindingContext;
        // The hymns opened here have a piano clip: its player is made last.
        await HostStandIn.WaitUntil(() => model.LoadedHymnId == id && model.CanPlayPiano);
        // Waiting on LoadedHymnId as well as CanPlayPiano means state left over from an earlier
        // load cannot satisfy the wait.
        return (page, model);
    }

    [Fact]
    public async Task StartsThroughTheWelcomeToTheShellAndHome()
    {
        var (window, shell) = await AppHarness.StartAsync(byKey: true);

        // Tabs are flattened from every Shell item in order, so the Equal fails if they are
        // reordered as well as if one is missing.
        Assert.Equal(["Home", "Hymns", "Bible", "Support", "Settings"], shell.Items.SelectMany(i => i.Items).Select(t => t.Title));
        await AppHarness.Shows(shell.CurrentPage, "6 hymns in your library");
        Assert.Empty(window.Navigation.ModalStack);
        // Home is the root with no history, so there is nothing to go back to.
        Assert.False(shell.CanReturn);
    }

    [Fact]
    public async Task BackFollowsTabHistoryAndHomeReturnsHome()
    {
        var (_, shell) = await AppHarness.StartAsync();
        await shell.GoToAsync<HymnListPage>("//hymns");
        var bible = await shell.GoToAsync<BiblePage>("//bible");

        // Back from Bible lands on the Hymns tab visited before it, not on Home.
        AppHarness.Click(bible, "‹ Back");
        await HostStandIn.WaitUntil(() => shell.CurrentPage is HymnListPage);
        AppHarness.Click(shell.CurrentPage, "Home");
        await HostStandIn.WaitUntil(() => shell.CurrentPage is MainPage);
        // CategoriesPage is a pushed route rather than a tab, so Back here pops to MainPage.
        var categories = await shell.GoToAsync<CategoriesPage>("CategoriesPage");
        AppHarness.Click(categories, "‹ Back");
        await HostStandIn.WaitUntil(() => shell.CurrentPage is MainPage);
    }

    [Fact]
    public async Task ReminderIsOfferedOnALaterStartAndItsAmountReachesSupport()
    {
        // One temporary folder is shared by all three starts so saved state carries between them.
        // The reminder is expected only from the second start on.
        var folder = Directory.CreateTempSubdirectory("cyrolia-app-").FullName;
        await AppHarness.StartAsync(folder);
        var (window, shell) = await AppHarness.StartAsync(folder);

        await HostStandIn.WaitUntil(() => window.Navigation.ModalStack.LastOrDefault() is SupportReminderPage);
        AppHarness.Click(window, "Give $10");
        // The cast fails unless the page reached after "Give $10" is SupportPage.
        var support = (SupportPage)await Task.Run(async () => { await HostStandIn.WaitUntil(() => shell.CurrentPage is SupportPage); return shell.CurrentPage; });
        // The amount on the reminder's button carries over as the selected amount on the support
        // page.
        Assert.Equal(10, support.SelectedAmount);
        Assert.Empty(window.Navigation.ModalStack);

        // After the reminder has been answered, the third start opens with no modal.
        var (again, _) = await AppHarness.StartAsync(folder);
        Assert.Empty(again.Navigation.ModalStack);
    }

    [Fact]
    public async Task HymnsAreSeededSearchedAndOpenedWithTheirStanzas()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var list = await shell.GoToAsync<HymnListPage>("//hymns");
        var model = (HymnListViewModel)list.BindingContext;
        // Hymns load asynchronously, so the search runs only after all six seeded hymns are
        // listed.
        await HostStandIn.WaitUntil(() => model.Hymns.Count == 6);

        model.SearchText = "Silent";
        model.SearchCommand.Execute(null);
        await AppHarness.Shows(list, "535 · Silent night ↗");
        AppHarness.Click(list, "535 · Silent night ↗");
        // Launched.Single also checks that the click opened exactly one link, the first online
        // reference.
        Assert.Equal(RccgOnlineReferences.Items[0].Url, HostStandIn.Launched.Single().ToString());

        model.SearchText = "wretch";
        model.SearchCommand.Execute(null);
        // "wretch" matches one hymn by its lyrics, and with that match no online references are
        // offered.
        await HostStandIn.WaitUntil(() => model.Hymns.Count == 1 && !model.HasOnlineReferences);
        model.OpenHymnCommand.Execute(model.Hymns[0]);
        await HostStandIn.WaitUntil(() => shell.CurrentPage is HymnDetailPage);
        // The stanza's lines are joined with "\n" in the displayed text.
        await AppHarness.Shows(shell.CurrentPage, "Amazing grace! how sweet the sound,\nThat saved a wretch like me!\nI once was lost, but now am found,\nWas blind, but now I see.");
    }

    [Fact]
    public async Task AHymnIsSavedForSettingsAndShared()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var (page, model) = await OpenHymnAsync(shell, "Doxology");

        ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Save hymn")).Activate();
        await HostStandIn.WaitUntil(() => HostStandIn.Alerts.Contains("Hymn saved: You can reopen this hymn from Settings. [OK]"));
        // The preference stores the hymn id. Get returns the default 0 when nothing was saved,
        // which would not match a loaded id.
        Assert.Equal(model.LoadedHymnId, Preferences.Default.Get("saved_hymn", 0));
        ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Share")).Activate();
        await HostStandIn.WaitUntil(() => HostStandIn.Shared.Count == 1);
        var shared = Assert.IsType<ShareTextRequest>(HostStandIn.Shared[0]);
        // The shared text is the title, a blank line and the lyrics, and it ends with the credit
        // line.
        Assert.StartsWith("Doxology\n\nPraise God, from whom all blessings flow;", shared.Text);
        Assert.EndsWith("Words: Thomas Ken · Public domain", shared.Text);
    }

    [Fact]
    public async Task PianoPlaysSeeksRepeatsAndStops()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var (_, model) = await OpenHymnAsync(shell, "Amazing Grace");
        // The bundled clip is about one second long, so the timer shows "0:00 / 0:01".
        Assert.Equal(("New Britain", true, "0:00 / 0:01"), (model.AudioTitle, model.CanPlayPiano, model.AudioTime));

        model.TogglePlayCommand.Execute(null);
        Assert.Equal(("audio_pause.png", "Pause piano"), (model.PlayPauseIcon, model.PlayPauseText));
        // BeginSeek comes before SeekTo as in a user drag. The upper bound of 0.9 allows for
        // playback moving on after the seek.
        model.BeginSeek();
        model.SeekTo(0.5);
        Assert.InRange(model.PlaybackProgress, 0.5, 0.9);
        // With about half a second left, play ends inside the 3000 ms limit and progress resets to
        // 0.
        await HostStandIn.WaitUntil(() => !model.IsPlaying, 3000);
        Assert.Equal(0, model.PlaybackProgress);

        model.RepeatTune = true;
        model.TogglePlayCommand.Execute(null);
        // 1300 ms is longer than the one-second clip, so IsPlaying still being true shows that
        // repeat restarted it.
        await Task.Delay(1300);
        Assert.True(model.IsPlaying);
        model.StopCommand.Execute(null);
        // Stop resets play state, progress and icon together.
        Assert.Equal((false, 0d, "audio_play.png"), (model.IsPlaying, model.PlaybackProgress, model.PlayPauseIcon));
    }

    [Fact]
    public async Task ReadAloudSpeaksTheHymnAndTheSameButtonStops()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var (_, model) = await OpenHymnAsync(shell, "Holy, Holy, Holy");

        model.ReadAloudCommand.Execute(null);
        // The same command toggles, and while speaking its label and icon switch to the stop form.
        Assert.Equal(("Stop reading aloud", "audio_speech_stop.png"), (model.SpeechButtonText, model.SpeechIcon));
        // The spoken text is the title with a period, a newline, then the lyrics.
        Assert.StartsWith("Holy, Holy, Holy.\nHoly, holy, holy! Lord God Almighty!", HostStandIn.Spoken.Single());
        model.ReadAloudCommand.Execute(null);
        await HostStandIn.WaitUntil(() => !model.IsSpeaking, 1000);
        Assert.Equal("Read aloud", model.SpeechButtonText);
    }

    [Fact]
    public async Task AnAttachedRecordingIsCopiedKeptAndPlayed()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var (_, model) = await OpenHymnAsync(shell, "Amazing Grace");
        // The next file picker call will return this bundled WAV.
        HostStandIn.QueuePick(Path.Combine(AppContext.BaseDirectory, "tunes", "nicaea.wav"));

        model.AttachAudioCommand.Execute(null);
        await HostStandIn.WaitUntil(() => model.AudioTitle == "Your recording");

        var path = (await Repository.GetByIdAsync(model.LoadedHymnId))!.PianoTunePath;
        // The recording is copied under the app data directory, so the stored path does not point
        // at the picked source.
        Assert.StartsWith(FileSystem.AppDataDirectory, path);
        Assert.True(File.Exists(path));
        Assert.True(model.CanPlayPiano);
    }

    [Fact]
    public async Task AddingNeedsTitleAndLyricsThenHoldsTheHymnAndSendsIt()
    {
        // Set before StartAsync so the community client reaches the fixture server.
        Environment.SetEnvironmentVariable(CyroLia.Services.CommunityClient.AddressVariable, server.Server.Urls.Single());
        var (_, shell) = await AppHarness.StartAsync();
        var list = await shell.GoToAsync<HymnListPage>("//hymns");
        ((HymnListViewModel)list.BindingContext).AddHymnCommand.Execute(null);
        await HostStandIn.WaitUntil(() => shell.CurrentPage is AddHymnPage);
        var model = (AddHymnViewModel)shell.CurrentPage.BindingContext;

        model.Lyrics = "A new song";
        model.SaveCommand.Execute(null);
        // Lyrics alone are refused and the alert names the missing Title.
        await HostStandIn.WaitUntil(() => HostStandIn.Alerts.Contains("Missing details: Please enter the Title. [OK]"));

        // Signed out, the proposal is not sent: nothing is kept and the form stays open.
        model.Title = "Song of the Harvest";
        model.SaveCommand.Execute(null);
        await HostStandIn.WaitUntil(() => HostStandIn.Alerts.Any(a => a.StartsWith("Submit for review: Your hymn could not be sent, so it is not kept: Sign in from Settings")));
        Assert.IsType<AddHymnPage>(shell.CurrentPage);
        Assert.DoesNotContain(await Repository.GetAllAsync(), h => h.Title == "Song of the Harvest");

        // The fixture server knows this account as a member, not as an AppManager.
        await MemberAccess.Client.SignInAsync("bob@example.org", "peace");
        model.SaveCommand.Execute(null);
        await HostStandIn.WaitUntil(() => shell.CurrentPage is HymnListPage);
        Assert.StartsWith("Submitted for review: Your hymn was sent for AppManager approval.", HostStandIn.Alerts[^1]);
        var added = (await Repository.GetAllAsync()).Single(h => h.Title == "Song of the Harvest");
        // The submitted hymn is kept locally but isolated, so the list leaves it out until it is
        // approved.
        Assert.True(HymnIsolation.IsIsolated(added));
        Assert.DoesNotContain(((HymnListViewModel)list.BindingContext).Hymns, h => h.Id == added.Id);
        // The local SourceKey is "community:" followed by the server's request id, which links the
        // kept hymn to the sent proposal.
        Assert.Contains(server.Inbox.Hymns, s => "community:" + s.RequestId == added.SourceKey && s.Hymn.Lyrics == "A new song");
    }

    [Fact]
    public async Task EditingIsRefusedToMembersAndAnAppManagersSaveReleasesAHeldHymn()
    {
        Environment.SetEnvironmentVariable(CyroLia.Services.CommunityClient.AddressVariable, server.Server.Urls.Single());
        var (_, shell) = await AppHarness.StartAsync();
        // Added straight to the repository with a community source key, as a submitted hymn would
        // carry.
        var held = new Infrastructure.Database.Entities.HymnEntity { Title = "Held", Lyrics = "Words", SourceKey = "community:x" };
        await Repository.AddAsync(held);
        await MemberAccess.Client.SignInAsync("bob@example.org", "peace");
        await shell.GoToAsync<HymnListPage>("//hymns");

        await shell.GoToAsync($"EditHymnPage?id={held.Id}");
        // A member opening the edit route is sent back to the list with an AppManager access
        // alert.
        await HostStandIn.WaitUntil(() => shell.CurrentPage is HymnListPage && HostStandIn.Alerts.Any(a => a.StartsWith("AppManager access: bob@example.org is not an AppManager.")));

        await MemberAccess.Client.SignInAsync("ann@example.org", "grace");
        var edit = await shell.GoToAsync<EditHymnPage>($"EditHymnPage?id={held.Id}");
        var model = (EditHymnViewModel)edit.BindingContext;
        await HostStandIn.WaitUntil(() => model.Title == "Held");
        model.Title = "Released";
        model.SaveCommand.Execute(null);
        await HostStandIn.WaitUntil(() => shell.CurrentPage is HymnListPage);
        var saved = (await Repository.GetByIdAsync(held.Id))!;
        Assert.Equal("Released", saved.Title);
        // Saving as an AppManager clears the isolation, so the hymn is released into the library.
        Assert.False(HymnIsolation.IsIsolated(saved));
    }

    [Fact]
    public async Task ADeletedHymnIsGoneAndStaysGone()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var list = await shell.GoToAsync<HymnListPage>("//hymns");
        var model = (HymnListViewModel)list.BindingContext;
        await HostStandIn.WaitUntil(() => model.Hymns.Count == 6);
        // An entry with a non-empty SourceKey is taken as one of the bundled seeded hymns.
        var bundled = model.Hymns.First(h => h.SourceKey != "");

        // Declining the confirmation deletes nothing, so the count stays at six.
        HostStandIn.Answer(false);
        model.DeleteHymnCommand.Execute(bundled);
        await HostStandIn.WaitUntil(() => HostStandIn.Alerts.Count == 1);
        Assert.Equal(6, await Repository.CountAsync());
        HostStandIn.Answer(true);
        model.DeleteHymnCommand.Execute(bundled);
        await HostStandIn.WaitUntil(() => model.Hymns.Count == 5);

        await model.LoadAsync();
        // Reseeding must not bring the deleted bundled hymn back: its id stays missing and the
        // count stays at five.
        await Infrastructure.Seed.HymnSeeder.SeedAsync(Repository);
        Assert.Null(await Repository.GetByIdAsync(bundled.Id));
        Assert.Equal(5, await Repository.CountAsync());
    }

    [Fact]
    public async Task CategoriesListTheirHymnsWhichOpen()
    {
        var (_, shell) = await AppHarness.StartAsync();
        var categories = await shell.GoToAsync<CategoriesPage>("CategoriesPage");
        // Each category label carries its hymn count in parentheses.
        await AppHarness.Shows(categories, "Hymn (3)");

        AppHarness.Click(categories, "Worship (1)");
        // The Worship category is expanded first so that its hymn entry can be clicked.
        AppHarness.Click(categories, "1 · Amazing Grace");
        await HostStandIn.WaitUntil(() => shell.CurrentPage is HymnDetailPage);
        await AppHarness.Shows(shell.CurrentPage, "Amazing Grace");
    }
}
