/*
 * Records carry verses, search hits, progress and a summary report; BibleTextMatch brings text to
 * composed Unicode with single spaces so that a query normalized once can be matched
 * case-insensitively against each verse.
 */
using System.Text.RegularExpressions;

namespace CyroLia.Models;

public sealed record BibleTextVerse(int Book, int Chapter, int Verse, string Text, string SourceNotes = "");

public sealed record BibleTextResource(string TranslationId, List<BibleTextVerse> Verses);

public sealed record BibleSearchHit(BibleTranslation Translation, BibleTextVerse Verse)
{
    /// <summary>
    /// Verse.Book counts from one, so book 1 reads index 0.
    /// </summary>
    public BibleBook Book => BibleCatalog.Books[Verse.Book - 1];
    public string Reference => $"{Book.Name} {Verse.Chapter}:{Verse.Verse}";
}

public sealed record BibleSearchProgress(string Message, int Completed, int Total);

public sealed record BibleSearchReport(
    List<BibleSearchHit> Hits,
    int TotalMatches,
    int SearchedResources,
    List<string> UnavailableResources);

public static class BibleTextMatch
{
    public static string Normalize(string text)
    {
        var normalized = (text ?? "").Normalize(System.Text.NormalizationForm.FormC);
        return Regex.Replace(normalized, @"\s+", " ").Trim();
    }

    public static bool Contains(string text, string normalizedQuery)
    {
        // Only the text is normalized here, so callers pass an already normalized query; an empty
        // query matches nothing.
        return normalizedQuery.Length > 0 && Normalize(text).Contains(normalizedQuery, StringComparison.OrdinalIgnoreCase);
    }
}
