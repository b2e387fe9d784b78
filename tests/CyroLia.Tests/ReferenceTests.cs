/*
 * Checks the reference catalogue, which turns general entries, Bible editions, hymns and cached
 * Bible notes into searchable entries filtered by category and words. It also checks the built-in
 * online hymn list, searched by number or title and filtered against hymns already in the library.
 */
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;

namespace CyroLia.Tests;

public class ReferenceTests
{
    [Fact]
    public void CatalogSearchesEveryKindOfEntry()
    {
        // A hymn with a community source key is described as held for Admin review.
        var hymn = new HymnEntity { HymnNumber = "1", Title = "Amazing Grace", LyricsBy = "John Newton", SourceKey = "community:7" };
        var web = BibleTranslation.Available.Single(t => t.Id == "web");
        // The cache name gives translation, zero-based book index and chapter, so "web-18-23" is
        // Psalms 23 in WEB; a ".json" suffix is accepted.
        var notes = ReferenceCatalog.BibleNotes("web-18-23.json",
            new BiblePassage("Psalms 23", [new BibleVerse(1, "The Lord is my shepherd", "Or, LORD")]));
        var entries = ReferenceCatalog.General()
            .Concat(BibleTranslation.Available.Select(ReferenceCatalog.BibleEdition))
            .Append(ReferenceCatalog.Hymn(hymn)).Append(notes!).ToArray();

        // The query's words may come in any order, and exactly one hymn matches.
        var found = Assert.Single(ReferenceCatalog.Search(entries, "Hymns", "newton amazing"));
        Assert.Contains("held for Admin review", found.Details);
        Assert.Contains("NEW BRITAIN", found.Details);
        Assert.Contains(ReferenceCatalog.Search(entries, "All references", "Source Serif"), e => e.Asset == "SourceSerif4-LICENSE.txt");
        var edition = Assert.Single(ReferenceCatalog.Search(entries, "Bible editions", "World English Bible, British"));
        Assert.Contains("66 books, 1189 chapters", edition.Details);
        Assert.Equal("https://bible-api.com/", edition.Url);
        // The GetBible translation's edition entry links to the getbible.net home page.
        Assert.Equal("https://getbible.net/", ReferenceCatalog.BibleEdition(BibleTranslation.Available.Single(t => t.UsesGetBible)).Url);
        // A null query returns every entry in the category, here the single notes entry.
        var note = Assert.Single(ReferenceCatalog.Search(entries, "Bible notes", null!));
        Assert.Equal("Psalms 23", note.Title);
        // Notes are listed under "Verse N" headings followed by their text.
        Assert.Contains("Verse 1\nOr, LORD", note.Details);
        Assert.Contains(web.Name, note.Subtitle);
    }

    [Theory]
    [InlineData("web-18")]
    [InlineData("-18-23")]
    [InlineData("web-66-1")]
    [InlineData("web-18-151")]
    [InlineData("unknown-18-23")]
    public void BibleNotesRejectCacheNamesOfNoKnownChapter(string name)
    {
        // Each name is refused: no chapter, no translation, book index 66 past the last (65),
        // chapter 151 past Psalms' 150, or an unknown translation.
        var passage = new BiblePassage("Psalms 23", [new BibleVerse(1, "Text", "A note")]);
        Assert.Null(ReferenceCatalog.BibleNotes(name, passage));
    }

    [Fact]
    public void BibleNotesNeedAVerseWithNotes() =>
        Assert.Null(ReferenceCatalog.BibleNotes("web-18-23", new BiblePassage("Psalms 23", [new BibleVerse(1, "Text")])));

    [Fact]
    public void OnlineCatalogueSearchesAndSkipsBundledNumbers()
    {
        var entry = RccgOnlineReferences.Items[0];
        Assert.StartsWith(RccgOnlineReferences.SourceIndex + "/", entry.Url);
        Assert.False(string.IsNullOrWhiteSpace(RccgOnlineReferences.Acknowledgement));
        Assert.Equal([entry], RccgOnlineReferences.Search(entry.Number.ToString()));
        // Title search ignores case and also matches on the first four letters.
        Assert.Equal([entry], RccgOnlineReferences.Search(entry.Title.ToUpperInvariant()[..4]));
        Assert.Empty(RccgOnlineReferences.Search("no such hymn"));

        var rccg = new HymnEntity { HymnNumber = entry.Number.ToString(), Denomination = "RCCG — Redeemed Christian Church of God" };
        var shared = new HymnEntity { HymnNumber = entry.Number.ToString() };
        // A library hymn with this number from the RCCG denomination hides the online entry, while
        // a hymn with the same number but no denomination leaves it listed.
        Assert.DoesNotContain(entry, RccgOnlineReferences.AvailableAlongside([rccg]));
        Assert.Contains(entry, RccgOnlineReferences.AvailableAlongside([shared]));
    }
}
