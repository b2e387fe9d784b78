/*
 * Validates the user's export choices and narrows them: hymns by a range of leading numbers,
 * chapters within a Bible translation, and verses within one passage. Each method either returns
 * an array in ascending order or throws ArgumentException with a message meant for the user.
 */
using CyroLia.Infrastructure.Database.Entities;
using System.Text.RegularExpressions;

namespace CyroLia.Models;

public static class PdfExportSelection
{
    public static int? HymnNumber(string value)
    {
        // Matches leading digits with optional trailing letters, so "12a" gives 12, while "a12" or
        // "12-3" give null; digits too large for int also give null.
        var match = Regex.Match(value.Trim(), @"^(\d+)[A-Za-z]*$");
        return match.Success && int.TryParse(match.Groups[1].Value, out var number) ? number : null;
    }

    public static IReadOnlyList<HymnEntity> Hymns(IEnumerable<HymnEntity> filtered, int? from = null, int? to = null)
    {
        if (!from.HasValue && !to.HasValue) return filtered.ToArray();
        // Supplying only one bound is rejected.
        if (!from.HasValue || from < 1 || !to.HasValue || to < 1 || from > to)
            throw new ArgumentException("Enter a positive hymn number From and To, with From no greater than To.");
        return filtered.Where(h => HymnNumber(h.HymnNumber) is { } n && n >= from && n <= to)
            .OrderBy(h => HymnNumber(h.HymnNumber)).ThenBy(h => h.HymnNumber, StringComparer.OrdinalIgnoreCase).ToArray();
    }

    public static int[] Chapters(BibleTranslation translation, BibleBook book, int from, int to, int firstVerse, int lastVerse)
    {
        // Verse order is checked only when start and end fall in the same chapter.
        if (from > to || firstVerse < 1 || lastVerse < 1 || (from == to && firstVerse > lastVerse))
            throw new ArgumentException("Choose an end passage at or after the start, using positive verse numbers.");

        var available = translation.ChapterNumbers(book);
        // With chapters [1,2,3,5], the range 1–5 passes the first two checks, but its 5 chapters
        // exceed the 4 available, so it throws.
        if (!available.Contains(from) || !available.Contains(to) || to - from + 1 > available.Length)
            throw new ArgumentException("This chapter range is not available in the selected translation.");

        var chapters = Enumerable.Range(from, to - from + 1).ToArray();
        if (chapters.Any(c => !available.Contains(c)))
            throw new ArgumentException("This translation has an unavailable chapter inside the chosen range.");
        return chapters;
    }

    public static IReadOnlyList<BibleVerse> Verses(BiblePassage passage, int? firstVerse, int? lastVerse)
    {
        if (passage.Verses.Count == 0)
            throw new ArgumentException("This chapter has no available verses.");
        // Only the endpoint verses must exist; verses missing between them are simply skipped.
        if (firstVerse.HasValue && !passage.Verses.Any(v => v.Number == firstVerse) ||
            lastVerse.HasValue && !passage.Verses.Any(v => v.Number == lastVerse))
            throw new ArgumentException($"The selected verse does not exist in {passage.Reference}. Check the verse numbers.");

        var verses = passage.Verses.Where(v => (!firstVerse.HasValue || v.Number >= firstVerse) && (!lastVerse.HasValue || v.Number <= lastVerse)).OrderBy(v => v.Number).ToArray();
        if (verses.Length == 0)
            throw new ArgumentException("The passage range contains no verses.");
        return verses;
    }
}
