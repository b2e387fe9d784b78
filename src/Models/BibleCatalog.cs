/*
 * Holds book, verse and passage records and three arrays indexed alike: book names, USFM ids and
 * chapter counts. Index i in each array refers to the same book, Genesis at 0 and Revelation at
 * 65. Callers find a book's position by its name and use it to pick the book's id and chapter
 * count.
 */
namespace CyroLia.Models;

public sealed record BibleBook(string Name);

public sealed record BibleVerse(int Number, string Text, string SourceNotes = "");

public sealed record BiblePassage(string Reference, IReadOnlyList<BibleVerse> Verses);

/// <summary>
/// The 66 books in biblical order, with English names and their USFM ids (GEN..REV).
/// </summary>
public static class BibleCatalog
{
    /// <summary>
    /// The collection expression spreads the projected names into an array of 66 records. A book's
    /// 1-based number is its index plus one: Psalms is at index 18, so it is number 19, with id PSA
    /// and 150 chapters.
    /// </summary>
    public static readonly BibleBook[] Books =
    [
        .. new[]
        {
            "Genesis", "Exodus", "Leviticus", "Numbers", "Deuteronomy", "Joshua", "Judges", "Ruth",
            "1 Samuel", "2 Samuel", "1 Kings", "2 Kings", "1 Chronicles", "2 Chronicles", "Ezra",
            "Nehemiah", "Esther", "Job", "Psalms", "Proverbs", "Ecclesiastes", "Song of Solomon",
            "Isaiah", "Jeremiah", "Lamentations", "Ezekiel", "Daniel", "Hosea", "Joel", "Amos",
            "Obadiah", "Jonah", "Micah", "Nahum", "Habakkuk", "Zephaniah", "Haggai", "Zechariah",
            "Malachi", "Matthew", "Mark", "Luke", "John", "Acts", "Romans", "1 Corinthians",
            "2 Corinthians", "Galatians", "Ephesians", "Philippians", "Colossians",
            "1 Thessalonians", "2 Thessalonians", "1 Timothy", "2 Timothy", "Titus", "Philemon",
            "Hebrews", "James", "1 Peter", "2 Peter", "1 John", "2 John", "3 John", "Jude",
            "Revelation"
        }.Select(name => new BibleBook(name))
    ];

    /// <summary>
    /// Splitting on single spaces gives one id per book. The string must keep single spaces and the
    /// same order as Books, because ids are looked up by a book's index.
    /// </summary>
    public static readonly string[] BookIds =
        ("GEN EXO LEV NUM DEU JOS JDG RUT 1SA 2SA 1KI 2KI 1CH 2CH EZR NEH EST JOB PSA PRO ECC SNG ISA " +
         "JER LAM EZK DAN HOS JOL AMO OBA JON MIC NAM HAB ZEP HAG ZEC MAL MAT MRK LUK JHN ACT ROM 1CO " +
         "2CO GAL EPH PHP COL 1TH 2TH 1TI 2TI TIT PHM HEB JAS 1PE 2PE 1JN 2JN 3JN JUD REV").Split(' ');

    /// <summary>Chapters of each book in the usual Protestant canon, in catalogue order.</summary>
    internal static readonly int[] ChapterCounts =
    [
        50, 40, 27, 36, 34, 24, 21, 4, 31, 24, 22, 25, 29, 36, 10, 13, 10, 42, 150, 31, 12, 8, 66,
        52, 5, 48, 12, 14, 3, 9, 1, 4, 7, 3, 3, 3, 2, 14, 4, 28, 16, 24, 21, 28, 16, 16, 13, 6, 6,
        4, 4, 5, 3, 6, 4, 3, 1, 13, 5, 5, 3, 5, 1, 1, 1, 22
    ];
}
