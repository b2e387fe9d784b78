// Stand-in for the community service, which cannot be reached here. It listens on the address given
// with --urls (use a loopback address), knows the members given with --member email:password:role
// (role AppManager or Member; repeat for each member), signs them in with tokens that expire after
// --token-seconds (default 3600), answers the profile for a valid token, and keeps the hymn proposals
// and suggestions it accepts. Errors are ApiError bodies: 401 without a valid token, 400 for a bad body.
//   dotnet run --project stubs/CommunityServer -- --urls http://127.0.0.1:5080 --member ann@example.org:secret:AppManager
using System.Collections.Concurrent;
using System.Text.Json;
using CyroLia.Community;

await CommunityServer.Build(args).RunAsync();

public static class CommunityServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton<Inbox>();
        var app = builder.Build();
        var inbox = app.Services.GetRequiredService<Inbox>();
        var members = args.Select((arg, i) => arg == "--member" && i + 1 < args.Length ? args[i + 1].Split(':') : null)
            .OfType<string[]>().Where(parts => parts.Length == 3)
            .ToDictionary(parts => parts[0], parts => (Password: parts[1], Role: parts[2]), StringComparer.OrdinalIgnoreCase);
        var lifetime = int.TryParse(app.Configuration["token-seconds"], out var seconds) ? seconds : 3600;
        var tokens = new ConcurrentDictionary<string, (string Email, DateTime Expires)>();

        IResult Error(int status, string message) => Results.Json(new ApiError(message), statusCode: status);

        string? Member(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && tokens.TryGetValue(header[7..], out var token) && token.Expires > DateTime.UtcNow
                ? token.Email : null;
        }

        async Task<T?> Body<T>(HttpRequest request) where T : class
        {
            try { return await request.ReadFromJsonAsync<T>(); }
            catch (Exception exception) when (exception is JsonException or InvalidOperationException) { return null; }
        }

        app.MapPost("/members/login", async (HttpRequest request) =>
        {
            var login = await Body<LoginMember>(request);
            if (login is null || string.IsNullOrWhiteSpace(login.Email))
                return Error(400, "Enter your email and password.");
            if (!members.TryGetValue(login.Email, out var member) || member.Password != login.Password)
                return Error(401, "The email or password is not correct.");
            var access = Guid.NewGuid().ToString("N");
            tokens[access] = (login.Email, DateTime.UtcNow.AddSeconds(lifetime));
            return Results.Json(new MemberToken("Bearer", access, lifetime, Guid.NewGuid().ToString("N")));
        });

        app.MapGet("/members/me", (HttpRequest request) => Member(request) is { } email
            ? Results.Json(new MemberProfile(email, email.Split('@')[0], members[email].Role))
            : Error(401, "Sign in again: the token is missing or has expired."));

        app.MapPost("/submissions/hymns", async (HttpRequest request) =>
        {
            if (Member(request) is null)
                return Error(401, "Sign in again: the token is missing or has expired.");
            var submission = await Body<SubmitHymn>(request);
            if (submission?.Hymn is null || string.IsNullOrWhiteSpace(submission.RequestId)
                || string.IsNullOrWhiteSpace(submission.Hymn.Title) || string.IsNullOrWhiteSpace(submission.Hymn.Lyrics))
                return Error(400, "A hymn proposal needs a request id, a title and lyrics.");
            inbox.Hymns.Enqueue(submission);
            return Results.Accepted();
        });

        app.MapPost("/submissions/suggestions", async (HttpRequest request) =>
        {
            if (Member(request) is null)
                return Error(401, "Sign in again: the token is missing or has expired.");
            var submission = await Body<SubmitSuggestion>(request);
            if (submission?.Suggestion is not { } suggestion || string.IsNullOrWhiteSpace(submission.RequestId)
                || string.IsNullOrWhiteSpace(suggestion.HymnKey) || string.IsNullOrWhiteSpace(suggestion.Kind)
                || string.IsNullOrWhiteSpace(suggestion.Comment))
                return Error(400, "A suggestion needs a request id, a published hymn, a kind and a comment.");
            inbox.Suggestions.Enqueue(submission);
            return Results.Accepted();
        });

        return app;
    }

    /// <summary>What the server has accepted (a singleton of its services).</summary>
    public sealed class Inbox
    {
        public ConcurrentQueue<SubmitHymn> Hymns { get; } = new();
        public ConcurrentQueue<SubmitSuggestion> Suggestions { get; } = new();
    }
}
