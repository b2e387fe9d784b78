/*
 * Runs a community server in process with one AppManager and one Member, shared by all tests in
 * the class, and signs in through CommunityClient against it. The client finds the server through
 * an environment variable and keeps its session in SecureMemberSessionStore, so a client built
 * later sees an earlier client's sign-in. Failures are read back as exception messages, and the
 * server's Inbox shows which submissions arrived.
 */
using CyroLia.Community;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Services;
using MauiHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace CyroLia.Tests;

public sealed class CommunityServerFixture : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the system pick a free port; once the server has started, Urls.Single() holds
    /// the real address. Each member argument is email, password and role, separated by colons.
    /// </summary>
    public WebApplication Server { get; } = CommunityServer.Build(["--urls", "http://127.0.0.1:0",
        "--member", "ann@example.org:grace:AppManager", "--member", "bob@example.org:peace:Member"]);

    /// <summary>
    /// The Inbox records the hymns and suggestions the server accepted, and the tests read it to
    /// confirm delivery.
    /// </summary>
    public CommunityServer.Inbox Inbox => Server.Services.GetRequiredService<CommunityServer.Inbox>();

    public Task InitializeAsync() => Server.StartAsync();

    public async Task DisposeAsync() => await Server.DisposeAsync();
}

public class CommunityTests : IClassFixture<CommunityServerFixture>
{
    private readonly CommunityServerFixture _fixture;

    public CommunityTests(CommunityServerFixture fixture)
    {
        _fixture = fixture;
        // Each test instance starts the host on a new temporary folder, so a session stored by an
        // earlier test is not found.
        HostStandIn.Start(Directory.CreateTempSubdirectory("cyrolia-").FullName);
        // The variable can only be set here, after InitializeAsync has started the server and the
        // bound address is known.
        Environment.SetEnvironmentVariable(CommunityClient.AddressVariable, fixture.Server.Urls.Single());
    }

    private static CommunityClient NewClient() => new(new HttpClient(), new SecureMemberSessionStore());

    /// <summary>
    /// Returns the message of whatever exception the action throws and fails the test if nothing is
    /// thrown.
    /// </summary>
    private static async Task<string> Refusal(Func<Task> action) => (await Assert.ThrowsAnyAsync<Exception>(action)).Message;

    [Fact]
    public async Task AppManagerSignInSurvivesANewClientUntilSignOut()
    {
        var profile = await NewClient().SignInAsync("ann@example.org", "grace");
        Assert.True(profile.IsAppManager);

        // A fresh client with a fresh store still sees ann's session, which shows that the sign-in
        // was persisted and not held in memory.
        var client = NewClient();
        await client.RequireManagerAsync();
        await client.SignOutAsync();
        Assert.Contains("Sign in from Settings with an AppManager account", await Refusal(NewClient().RequireManagerAsync));
    }

    [Fact]
    public async Task MembersWrongPasswordsAndExpiredSessionsAreRefused()
    {
        Assert.Equal("The email or password is not correct.", await Refusal(() => NewClient().SignInAsync("ann@example.org", "wrong")));

        await NewClient().SignInAsync("bob@example.org", "peace");
        Assert.StartsWith("bob@example.org is not an AppManager. Sign in from Settings", await Refusal(NewClient().RequireManagerAsync));

        // Rewrites the stored session with an expiry one minute in the past, so the next check
        // finds it expired.
        var session = (await NewClient().CurrentSessionAsync())! with { ExpiresUtc = DateTime.UtcNow.AddMinutes(-1) };
        await new SecureMemberSessionStore().WriteAsync(System.Text.Json.JsonSerializer.Serialize(session, MemberJsonContext.Default.MemberSession));
        Assert.StartsWith("Your sign-in has expired.", await Refusal(NewClient().RequireManagerAsync));

        // Clearing the variable leaves the client with no address, and sign-in is refused before
        // any request is made.
        Environment.SetEnvironmentVariable(CommunityClient.AddressVariable, null);
        Assert.Equal("The community service is not configured on this device.", await Refusal(() => NewClient().SignInAsync("ann@example.org", "grace")));
    }

    [Fact]
    public async Task ProposalsAndSuggestionsReachTheServer()
    {
        var client = NewClient();
        Assert.StartsWith("Sign in from Settings", await Refusal(() => client.SubmitHymnAsync(new HymnProposal { Title = "T", Lyrics = "L" })));
        await client.SignInAsync("bob@example.org", "peace");

        var requestId = await client.SubmitHymnAsync(new HymnProposal { Title = "New hymn", Lyrics = "Line one" });
        Assert.Contains(_fixture.Inbox.Hymns, s => s.RequestId == requestId && s.Hymn.Title == "New hymn");
        Assert.Equal("A hymn proposal needs a request id, a title and lyrics.", await Refusal(() => client.SubmitHymnAsync(new HymnProposal())));

        var hymn = new HymnEntity { HymnNumber = "1", Title = "Amazing Grace", Lyrics = "One\nTwo\n\nThree" };
        await client.SubmitSuggestionAsync(hymn, "Wording", 1, 2, "Two should read too");
        Assert.Contains(_fixture.Inbox.Suggestions, s => s.Suggestion is { HymnKey: "starter:1", Stanza: 1, Line: 2 });

        var count = _fixture.Inbox.Suggestions.Count;
        // The lyrics have only two stanzas, so stanza 3 is refused.
        Assert.Equal("This hymn has no stanza 3. Check the stanza and line numbers.",
            await Refusal(() => client.SubmitSuggestionAsync(hymn, "Wording", 3, null, "Missing stanza")));
        // The unchanged count shows the refused suggestion never reached the server.
        Assert.Equal(count, _fixture.Inbox.Suggestions.Count);
    }
}
