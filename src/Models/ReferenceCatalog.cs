/*
 * Builds and filters the ReferenceEntry items of a reference list. Factory methods turn a Bible
 * translation, a hymn, a cached chapter with notes, and fixed app and church-source text into
 * entries. Their detail text is assembled by Join, which drops blank parts and exact duplicates.
 * Search narrows any entry sequence by category and by every word of a query.
 */
using System.Text.Json;
using CyroLia.Infrastructure.Database.Entities;

namespace CyroLia.Models;

public static class ReferenceCatalog
{
    /// <summary>
    /// The first name acts as the wildcard Search treats as no filter. The rest match the category
    /// strings the factory methods assign.
    /// </summary>
    public static readonly string[] Categories =
    [
        "All references", "Bible editions", "Hymns", "Bible notes", "Church sources", "Music & app"
    ];

    public static IReadOnlyList<ReferenceEntry> Search(
        IEnumerable<ReferenceEntry> entries, string category, string query)
    {
        // Splitting with null separators splits on whitespace. A null or blank query yields no
        // words, and All over no words is true, so every entry in the category passes.
        var words = (query ?? "").Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        // "grace newton" keeps an entry only if each word appears, ignoring case, in its Title,
        // Subtitle or Details, not necessarily in the same field.
        return entries.Where(entry =>
            (category is null or "All references" || entry.Category == category) &&
            words.All(word =>
                entry.Title.Contains(word, StringComparison.OrdinalIgnoreCase) ||
                entry.Subtitle.Contains(word, StringComparison.OrdinalIgnoreCase) ||
                entry.Details.Contains(word, StringComparison.OrdinalIgnoreCase)))
            .ToArray();
    }

    public static ReferenceEntry BibleEdition(BibleTranslation translation)
    {
        var books = translation.Books;
        // Counts the books, then sums each book's chapter list length for the total chapter
        // figure.
        var coverage = $"Coverage: {books.Length} books, {books.Sum(b => translation.ChapterNumbers(b).Length)} chapters.";
        var list = string.Join(", ", books.Select(b => b.Name));
        return new(
            "Bible editions", translation.Name, translation.Language + " · " + translation.Id.ToUpperInvariant(),
            Join(translation.Attribution, coverage, list,
                "Chapters are saved after reading for offline use. WEB Psalm 23 is included with the app. Book navigation uses English names."),
            translation.SourceUrl.Length > 0 ? translation.SourceUrl :
            translation.UsesGetBible ? "https://getbible.net/" : "https://bible-api.com/");
    }

    public static ReferenceEntry Hymn(HymnEntity hymn) => new(
        "Hymns",
        (string.IsNullOrWhiteSpace(hymn.HymnNumber) ? "" : hymn.HymnNumber + " · ") + hymn.Title,
        $"{hymn.CollectionDisplay} · {hymn.Language}",
        Join(hymn.AlternateTitle,
            Field("Church", HymnCollections.Normalize(hymn.Denomination)),
            Field("Words", hymn.LyricsBy), Field("Music", hymn.MusicBy), Field("Publisher", hymn.Publisher),
            Field("Scripture", hymn.ScriptureReference),
            "Rights: " + (hymn.CopyrightStatus == CopyrightStatuses.PublicDomain
                ? "Public domain" : hymn.CopyrightStatus.ToString()),
            hymn.SourceCredit, hymn.WordingNotes,
            HymnIsolation.IsIsolated(hymn) ? "This version is held for Admin review." : "",
            HymnTuneCatalog.Find(hymn)?.Credit,
            $"Last updated: {hymn.DateLastUpdated:dd MMM yyyy}"),
        hymn.SourceUrl);

    /// <summary>
    /// Derives the book and chapter from a cache file name of the form id-bookIndex-chapter.
    /// "x-y-18-23" gives translation "x-y", book index 18 and chapter 23, because both hyphens are
    /// found from the end.
    /// </summary>
    public static ReferenceEntry? BibleNotes(string cacheFile, BiblePassage passage)
    {
        if (passage.Verses is null)
            return null;
        var name = Path.GetFileNameWithoutExtension(cacheFile);
        var chapterSeparator = name.LastIndexOf('-');
        // The second search starts just before the chapter hyphen. A value of 0 or -1 means the id
        // would be empty or missing, which is rejected below.
        var bookSeparator = chapterSeparator > 0 ? name.LastIndexOf('-', chapterSeparator - 1) : -1;
        if (bookSeparator <= 0
            || !int.TryParse(name[(bookSeparator + 1)..chapterSeparator], out var bookIndex)
            || !int.TryParse(name[(chapterSeparator + 1)..], out var chapter)
            || bookIndex < 0 || bookIndex >= BibleCatalog.Books.Length)
            return null;
        var translation = BibleTranslation.Available.FirstOrDefault(t => t.Id == name[..bookSeparator]);
        var book = translation?.Books.FirstOrDefault(b => b.Name == BibleCatalog.Books[bookIndex].Name);
        // Yields null for an unknown translation, a book the translation lacks, or a chapter it
        // does not list.
        if (translation is null || book is null || !translation.ChapterNumbers(book).Contains(chapter))
            return null;
        var notes = passage.Verses.Where(v => !string.IsNullOrWhiteSpace(v.SourceNotes))
            .Select(v => $"Verse {v.Number}\n{v.SourceNotes}").ToArray();
        // A chapter with no verse notes produces no entry.
        return notes.Length == 0 ? null : new ReferenceEntry(
            "Bible notes", $"{book.Name} {chapter}", translation.Name + " · " + translation.Language,
            Join(string.Join("\n\n", notes), translation.Attribution), translation.SourceUrl);
    }

    /// <summary>
    /// Yields the fixed app, credit, tune and church-source entries in a set order. The credit and
    /// licence entries also carry a file name as an extra argument.
    /// </summary>
    public static IEnumerable<ReferenceEntry> General()
    {
        yield return new("Music & app", "Library and reading guide", "Collections, offline reading and listening",
            "Different hymn editions and wordings remain separate entries. Historical collections and selected church sources are included; these are not complete current Nigerian hymnbooks.\n\nChoose a Bible language, version, book or chapter to read immediately. Previously opened chapters remain available offline in that version.\n\nText options apply to hymns and Bible chapters. System appearance follows your device.\n\nRead aloud uses your device’s spoken voice. Piano clips play one verse; Repeat continues the accompaniment. Your own recordings can be attached from listening options.");
        yield return new("Music & app", "GetRhema hymn acknowledgements",
            "The Redeemed Hymnal · 4th Edition", RccgOnlineReferences.Acknowledgement,
            RccgOnlineReferences.SourceIndex);
        yield return new(
            "Music & app", "Church logo credits", "Collection identities and acknowledgements",
            "Church names and logos identify their respective collections. Their inclusion does not imply " +
            "endorsement or affiliation.", "", "church-logo-credits.txt");
        yield return new("Music & app", "Source Serif 4 licence", "Adobe · reading typeface", "", "",
            "SourceSerif4-LICENSE.txt");
        // These five tunes each become a piano accompaniment entry carrying their credit and
        // source URL.
        foreach (var tune in new[] { HymnTuneCatalog.NewBritain, HymnTuneCatalog.Nicaea,
            HymnTuneCatalog.OldHundredth, HymnTuneCatalog.DukeStreet, HymnTuneCatalog.Coronation })
            yield return new("Music & app", tune.Name, "Piano accompaniment · Open Hymnal", tune.Credit,
                tune.SourceUrl);
        foreach (var (title, url) in ChurchSources)
            yield return new("Church sources", title, new Uri(url).Host, "", url);
    }

    private static readonly (string Title, string Url)[] ChurchSources =
    [
        ("Official RCCG hymn page", "https://www.rccg.org/hymn/"),
        ("Official RCCG 2023 convention hymn", "https://www.rccg.org/convention-2023-hymn/"),
        ("Official RCCG media resources", "https://drive.google.com/drive/folders/1B2aDu-4SBevtae57je7cqyChiGOaAcNm"),
        ("Public RCCG hymnal transcription", "https://getrhema.net/hymns/rccg-the-redeemed-hymnal-4"),
        ("Additional RCCG public index", "https://hymnize.com/hymns/rccg/english/regular"),
        ("CAC public hymn index", "https://hymnize.com/hymns/cac/english"),
        ("Deeper Life public hymn index", "https://hymnize.com/hymns/deeper-life/english"),
        ("Official GOFAMINT service hymn", "https://www.gofamint.org/gists/"),
        ("GOFAMINT 2025 convention hymns",
            "https://account-media.s3.amazonaws.com/21734/uploaded/g/0e20022293_1752665836_gofamintnatransitionsebklet.pdf#page=23"),
        ("MFM retreat hymns", "https://mfmhouston.org/wp-content/uploads/2023/01/MFM-30-Days-Prayer-Retreat-2020.pdf#page=2"),
        ("Official MFM music videos", "https://www.mountainoffire.org/music-videos")
    ];

    /// <summary>
    /// A label with a blank value collapses to "" so Join omits it entirely.
    /// </summary>
    private static string Field(string name, string? value) =>
        string.IsNullOrWhiteSpace(value) ? "" : name + ": " + value;

    /// <summary>
    /// Blank parts are removed, exact duplicates are kept once, and the rest are separated by blank
    /// lines. Join("A", "", "A", "B") gives "A\n\nB".
    /// </summary>
    private static string Join(params string?[] values) =>
        string.Join("\n\n", values.Where(value => !string.IsNullOrWhiteSpace(value)).Distinct());
}
