/*
 * Wraps the community service's JSON API around a session kept in IMemberSessionStore. Sign-in
 * gets a token, then the member's profile, and stores both with an absolute UTC expiry. Each later
 * call reloads that session, throws UnauthorizedAccessException when it is missing or expired, and
 * sends the token as a Bearer header through the shared SendAsync. SendAsync works out the service
 * address at each call and turns any failed status into an InvalidOperationException. That
 * exception carries the service's error text when the reply includes it.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using CyroLia.Community;
using CyroLia.Infrastructure.Database.Entities;

namespace CyroLia.Services;

/// <summary>
/// Talks to the community service: sign-in, the AppManager check, hymn proposals and suggestions.
/// The service address is read from the CYROLIA_COMMUNITY_URL environment variable at each call.
/// </summary>
public sealed class CommunityClient(HttpClient http, IMemberSessionStore store)
{
    public const string AddressVariable = "CYROLIA_COMMUNITY_URL";

    private static Uri Endpoint(string path)
    {
        var address = Environment.GetEnvironmentVariable(AddressVariable);
        if (string.IsNullOrWhiteSpace(address))
            throw new InvalidOperationException("The community service is not configured on this device.");
        // A single trailing slash makes the relative path add to the base address's last segment
        // instead of replacing it; for example, base path /api with members/login gives
        // /api/members/login.
        return new Uri(new Uri(address.TrimEnd('/') + "/"), path);
    }

    public async Task<MemberProfile> SignInAsync(string email, string password)
    {
        var token = await SendAsync(HttpMethod.Post, "members/login", null, new LoginMember(email.Trim(), password),
            MemberJsonContext.Default.LoginMember, MemberJsonContext.Default.MemberToken);
        // The profile is fetched with the new token before anything is stored, so a failed profile
        // request leaves the stored session as it was.
        var profile = await SendAsync<object, MemberProfile>(HttpMethod.Get, "members/me", token.AccessToken, null, null,
            MemberJsonContext.Default.MemberProfile);
        // ExpiresIn is counted in seconds from now; 3600 gives an expiry one hour after sign-in.
        var session = new MemberSession(token, DateTime.UtcNow.AddSeconds(token.ExpiresIn), profile);
        await store.WriteAsync(JsonSerializer.Serialize(session, MemberJsonContext.Default.MemberSession));
        return profile;
    }

    public Task SignOutAsync() => store.RemoveAsync();

    /// <summary>The stored session, or null when no member is signed in on this device.</summary>
    public async Task<MemberSession?> CurrentSessionAsync()
    {
        var json = await store.ReadAsync();
        try
        {
            // Blank or unreadable stored JSON counts as signed out rather than as an error.
            return string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize(json, MemberJsonContext.Default.MemberSession);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public async Task RequireManagerAsync()
    {
        var session = await RequireSessionAsync("Sign in from Settings with an AppManager account to edit hymns.");
        // The role comes from the profile stored at sign-in, so this check sends no request.
        if (!session.Profile.IsAppManager)
            throw new UnauthorizedAccessException(
                $"{session.Profile.Email} is not an AppManager. Sign in from Settings with an AppManager account to edit hymns.");
    }

    /// <summary>Sends a new hymn for review and returns the request id it was sent under.</summary>
    public async Task<string> SubmitHymnAsync(HymnProposal proposal)
    {
        var session = await RequireSessionAsync("Sign in from Settings to send hymns for review.");
        // The "N" format gives 32 hex digits without hyphens. The id is returned so the caller can
        // refer to this submission.
        var request = new SubmitHymn(Guid.NewGuid().ToString("N"), proposal);
        await SendAsync<SubmitHymn, object>(HttpMethod.Post, "submissions/hymns", session.Token.AccessToken, request,
            MemberJsonContext.Default.SubmitHymn, null);
        return request.RequestId;
    }

    /// <summary>Sends a correction for a hymn's stanza and line (both optional, 1-based).</summary>
    public async Task SubmitSuggestionAsync(HymnEntity hymn, string kind, int? stanza, int? line, string comment)
    {
        // Locations are checked before the session, so a bad stanza or line is reported even when
        // signed out. With no stanza the message asks for one; otherwise it names the stanza and,
        // if given, the line.
        if (!HymnLocations.Valid(hymn.Lyrics, stanza, line))
            throw new ArgumentException(stanza is null
                ? "Choose a stanza before a line."
                : $"This hymn has no stanza {stanza}{(line is null ? "" : $", line {line}")}. Check the stanza and line numbers.");
        var session = await RequireSessionAsync("Sign in from Settings to send suggestions.");
        // The upper-case hex SHA-256 of the UTF-8 lyrics, sent with the publication revision,
        // marks the exact text the suggestion was written against.
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(hymn.Lyrics)));
        var suggestion = new Suggestion(hymn.CatalogKey, hash, kind, stanza, line, comment, hymn.PublicationRevision);
        await SendAsync<SubmitSuggestion, object>(HttpMethod.Post, "submissions/suggestions", session.Token.AccessToken,
            new SubmitSuggestion(Guid.NewGuid().ToString("N"), suggestion), MemberJsonContext.Default.SubmitSuggestion, null);
    }

    private async Task<MemberSession> RequireSessionAsync(string signInMessage)
    {
        var session = await CurrentSessionAsync() ?? throw new UnauthorizedAccessException(signInMessage);
        // An expiry equal to the current time already counts as expired.
        if (session.ExpiresUtc <= DateTime.UtcNow)
            throw new UnauthorizedAccessException("Your sign-in has expired. " + signInMessage);
        return session;
    }

    private async Task<TResponse> SendAsync<TRequest, TResponse>(HttpMethod method, string path, string? token,
        TRequest? body, JsonTypeInfo<TRequest>? requestInfo, JsonTypeInfo<TResponse>? responseInfo)
    {
        using var request = new HttpRequestMessage(method, Endpoint(path));
        // Calls made without a token, such as login, are sent without an Authorization header.
        if (token is not null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        // A body is sent only when both the value and its type info are given; the profile request
        // passes neither.
        if (body is not null && requestInfo is not null)
            request.Content = JsonContent.Create(body, requestInfo);
        using var response = await http.SendAsync(request);
        if (!response.IsSuccessStatusCode)
        {
            ApiError? error = null;
            // A failed reply whose body is not valid JSON is ignored, and the message falls back
            // to the status code and reason phrase.
            try { error = await response.Content.ReadFromJsonAsync(MemberJsonContext.Default.ApiError); }
            catch (JsonException) { }
            throw new InvalidOperationException(error?.Error ?? $"The community service answered {(int)response.StatusCode} {response.ReasonPhrase}.");
        }
        // Calls that pass no response type info get default without reading the body, as the
        // submissions do.
        return responseInfo is null ? default! : (await response.Content.ReadFromJsonAsync(responseInfo))!;
    }
}
