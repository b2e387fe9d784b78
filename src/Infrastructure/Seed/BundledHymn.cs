/*
 * Describes one hymn as read from an embedded JSON pack and turns it into a database entity by
 * copying every property one for one. The serializer context is written by hand and builds its
 * type metadata by reflection through DefaultJsonTypeInfoResolver. It uses camelCase,
 * case-insensitive property names and enums written as strings. ListBundledHymn gives the type
 * info for deserializing a whole pack as a list of hymns.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CyroLia.Infrastructure.Database.Entities;

namespace CyroLia.Infrastructure.Seed;

/// <summary>
/// One hymn of an embedded pack (HymnPacks/*.json). SourceKey is its stable identity and
/// SourceTextHash the SHA-256 hex of its lyrics, which the import compares.
/// </summary>
public sealed class BundledHymn
{
    public string SourceKey { get; set; } = "";
    public string SourceTextHash { get; set; } = "";
    public string HymnNumber { get; set; } = "";
    public string Title { get; set; } = "";
    public string AlternateTitle { get; set; } = "";
    /// <summary>
    /// These defaults apply to properties a pack entry leaves out: the Hymn category, English,
    /// public domain and the shared denomination label. Theme keeps its zero value, Unknown.
    /// </summary>
    public HymnCategories Category { get; set; } = HymnCategories.Hymn;
    public HymnThemes Theme { get; set; }
    public HymnLanguages Language { get; set; } = HymnLanguages.English;
    public CopyrightStatuses CopyrightStatus { get; set; } = CopyrightStatuses.PublicDomain;
    public string ScriptureReference { get; set; } = "";
    public string Lyrics { get; set; } = "";
    public string LyricsBy { get; set; } = "";
    public string MusicBy { get; set; } = "";
    public string Denomination { get; set; } = "Shared / interdenominational";
    public string CollectionTitle { get; set; } = "";
    public string Edition { get; set; } = "";
    public string Publisher { get; set; } = "";
    public string WordingNotes { get; set; } = "";
    public string SourceUrl { get; set; } = "";
    public string SourceCredit { get; set; } = "";
    public string ServiceEvent { get; set; } = "";
    /// <summary>
    /// EventYear and EventMonth stay 0 when a pack entry has none.
    /// </summary>
    public int EventYear { get; set; }
    public int EventMonth { get; set; }

    public HymnEntity ToEntity() => new()
    {
        SourceKey = SourceKey,
        SourceTextHash = SourceTextHash,
        HymnNumber = HymnNumber,
        Title = Title,
        AlternateTitle = AlternateTitle,
        Category = Category,
        Theme = Theme,
        Language = Language,
        CopyrightStatus = CopyrightStatus,
        ScriptureReference = ScriptureReference,
        Lyrics = Lyrics,
        LyricsBy = LyricsBy,
        MusicBy = MusicBy,
        Denomination = Denomination,
        CollectionTitle = CollectionTitle,
        Edition = Edition,
        Publisher = Publisher,
        WordingNotes = WordingNotes,
        SourceUrl = SourceUrl,
        SourceCredit = SourceCredit,
        ServiceEvent = ServiceEvent,
        EventYear = EventYear,
        EventMonth = EventMonth
    };
}

/// <summary>
/// Serializer context for the embedded hymn packs: camelCase names matched case-insensitively,
/// enums by name. Its metadata comes from reflection.
/// </summary>
public partial class BundledHymnJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Shared options: Default is built on a copy of them, and GeneratedSerializerOptions reports
    /// these same options.
    /// </summary>
    private static readonly JsonSerializerOptions s_defaultOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Caches the list's type info after the first read of ListBundledHymn.
    /// </summary>
    private JsonTypeInfo<List<BundledHymn>>? _ListBundledHymn;

    /// <summary>
    /// The copy gives each Default instance its own Options object, which the base constructor ties
    /// to this context.
    /// </summary>
    public static BundledHymnJsonContext Default { get; } = new(new JsonSerializerOptions(s_defaultOptions));

    public BundledHymnJsonContext(JsonSerializerOptions options) : base(options)
    {
    }

    protected override JsonSerializerOptions? GeneratedSerializerOptions { get; } = s_defaultOptions;

    /// <summary>
    /// Resolved through Options on first use, so the metadata comes from the reflection resolver
    /// below; the cast expects the list type to resolve.
    /// </summary>
    public JsonTypeInfo<List<BundledHymn>> ListBundledHymn =>
        _ListBundledHymn ??= (JsonTypeInfo<List<BundledHymn>>)Options.GetTypeInfo(typeof(List<BundledHymn>));

    public override JsonTypeInfo? GetTypeInfo(Type type)
    {
        // Returns null instead of throwing when Options cannot resolve the type.
        Options.TryGetTypeInfo(type, out var typeInfo);
        return typeInfo;
    }

    /// <summary>
    /// Options resolves types through this context as its IJsonTypeInfoResolver; this explicit
    /// implementation answers with reflection-built metadata from a new DefaultJsonTypeInfoResolver
    /// for the given options.
    /// </summary>
    JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options) =>
        new DefaultJsonTypeInfoResolver().GetTypeInfo(type, options);
}
