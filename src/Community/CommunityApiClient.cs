/*
 * Declares immutable data records: an error with a message and optional code, a hymn proposal
 * whose text fields default to empty strings or "Unknown", and a suggestion tied to a hymn key and
 * source hash.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace CyroLia.Community;

/// <summary>
/// Code defaults to null when omitted, so readers of an error must allow for it being absent.
/// </summary>
public sealed record ApiError(string Error, string? Code = null);

public sealed record HymnProposal
{
    public string Number { get; init; } = "";
    public string Title { get; init; } = "";
    public string Denomination { get; init; } = "";
    public string Collection { get; init; } = "";
    public string Edition { get; init; } = "";
    public string Lyrics { get; init; } = "";
    /// <summary>
    /// Language defaults to "English", while the descriptive fields further down default to
    /// "Unknown" rather than to an empty string.
    /// </summary>
    public string Language { get; init; } = "English";
    public string Author { get; init; } = "";
    public string MusicBy { get; init; } = "";
    public string Publisher { get; init; } = "";
    public string SourceUrl { get; init; } = "";
    public string SourceCredit { get; init; } = "";
    public string Notes { get; init; } = "";
    public string AlternateTitle { get; init; } = "";
    public string ScriptureReference { get; init; } = "";
    public string CopyrightStatus { get; init; } = "Unknown";
    public string Category { get; init; } = "Unknown";
    public string Theme { get; init; } = "Unknown";
    public string Meter { get; init; } = "Unknown";
    public string KeySignature { get; init; } = "Unknown";
    /// <summary>
    /// EventYear and EventMonth are plain ints, so they are zero when not set.
    /// </summary>
    public int EventYear { get; init; }
    public int EventMonth { get; init; }
    public string ServiceEvent { get; init; } = "";
}

/// <summary>
/// Stanza and Line are nullable and may be left null, while SourceRevision defaults to 0 when not
/// given.
/// </summary>
public sealed record Suggestion(
    string HymnKey,
    string SourceHash,
    string Kind,
    int? Stanza,
    int? Line,
    string Comment,
    int SourceRevision = 0);
