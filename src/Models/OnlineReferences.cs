using System.Reflection;
using System.Text.Json;

namespace CyroLia.Models;

/// <summary>
/// One entry of the RCCG online hymn catalogue (getrhema.net). Only the
/// number, title, link and note are indexed. See the embedded
/// Acknowledgement for the rights.
/// </summary>
public sealed record RccgOnlineReference(int Number, string Title, string Url, string Note)
{
    /// <summary>Label shown in lists and suggestions: "535 · Silent night".</summary>
    public string Caption => $"{Number} · {Title}";
}

/// <summary>
/// Index of the cross references towards the hymnal's online sources (RCCG).
/// Catalogue data (titles and links) lives in an embedded JSON resource; this
/// class indexes the hymns bundled in the application against it and exposes
/// the search over the online sources.
/// </summary>
public static class RccgOnlineReferences
{
    private sealed record Catalog(string Acknowledgement, IReadOnlyList<RccgOnlineReference> Items);

    /// <summary>
    /// Load runs on the first access to Items or Acknowledgement, and any exception it throws
    /// surfaces there.
    /// </summary>
    private static readonly Lazy<Catalog> Data = new(Load);

    /// <summary>Rights line, embedded in the JSON catalogue.</summary>
    public static string Acknowledgement => Data.Value.Acknowledgement;

    /// <summary>Full catalogue.</summary>
    public static IReadOnlyList<RccgOnlineReference> Items => Data.Value.Items;

    /// <summary>Canonical hymn index (one page per hymn beneath it).</summary>
    public static string SourceIndex => "https://getrhema.net/hymns/rccg-the-redeemed-hymnal-4";

    /// <summary>True if <paramref name="url"/> is the canonical source link of hymn <paramref name="number"/>.</summary>
    public static bool IsSourceUrl(string url, int number)
        => number >= 1 && number <= 826 && url == $"{SourceIndex}/{number}";

    /// <summary>
    /// Search on number (exact) or title (case-insensitive substring); an
    /// empty query returns every entry, ordered by number.
    /// </summary>
    public static IReadOnlyList<RccgOnlineReference> Search(string query, IEnumerable<RccgOnlineReference>? source = null)
    {
        // A null query is treated as empty, so it returns every entry rather than throwing.
        var q = (query ?? "").Trim();
        // Passing a source list searches that subset; otherwise the full catalogue is searched.
        return (source ?? Items)
            .Where(r => q.Length == 0
                || r.Number.ToString(System.Globalization.CultureInfo.InvariantCulture) == q
                || r.Title.Contains(q, StringComparison.OrdinalIgnoreCase))
            .OrderBy(r => r.Number)
            .ToArray();
    }

    /// <summary>Catalogue entries without a bundled hymn on the same numbering (RCCG English range).</summary>
    public static IReadOnlyList<RccgOnlineReference> AvailableAlongside(IEnumerable<Infrastructure.Database.Entities.HymnEntity> hymns)
    {
        // Only bundled English RCCG hymns are counted, and the denomination must match this exact
        // string, so entries in other languages never hide an online hymn.
        var numbers = hymns
            .Where(h => h.Denomination == "RCCG — Redeemed Christian Church of God"
                && h.Language == Infrastructure.Database.Entities.HymnLanguages.English)
            .Select(h => int.TryParse(h.HymnNumber, out var n) ? n : 0)
            .ToHashSet();
        // A bundled hymn whose number does not parse counts as 0, which matches no catalogue
        // entry, so it never hides an online hymn.
        return Items.Where(r => !numbers.Contains(r.Number)).ToArray();
    }

    private static Catalog Load()
    {
        var asm = typeof(RccgOnlineReferences).Assembly;
        // Single throws if the embedded catalogue is missing or if more than one resource ends
        // with this name; the match ignores the namespace prefix.
        var resource = asm.GetManifestResourceNames().Single(n => n.EndsWith(".OnlineReferences.rccg-getrhema.json", StringComparison.Ordinal));
        using var s = asm.GetManifestResourceStream(resource)!;
        using var doc = JsonDocument.Parse(s);
        var root = doc.RootElement;
        // A record that lacks a field, or holds a number outside Int32, throws here and fails the
        // whole load.
        var items = root.GetProperty("records").EnumerateArray()
            .Select(r => new RccgOnlineReference(r.GetProperty("number").GetInt32(), r.GetProperty("title").GetString()!,
                                                 r.GetProperty("url").GetString()!, r.GetProperty("note").GetString()!))
            .ToArray();
        // The index must only point at the canonical source pages (<Index>/<n>), one per hymn.
        if (items.Any(r => !IsSourceUrl(r.Url, r.Number) || string.IsNullOrWhiteSpace(r.Title)) || items.Select(r => r.Number).Distinct().Count() != items.Length)
            throw new InvalidDataException("Invalid online hymn source reference.");
        // The items are wrapped read-only so callers of Items cannot change the shared catalogue.
        return new Catalog(root.GetProperty("acknowledgement").GetString()!, Array.AsReadOnly(items));
    }
}
