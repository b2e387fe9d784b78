/*
 * Unit checks of the pure rules behind the screens: hymn and passage ranges for PDF export, tab
 * back-navigation history, stanza and line locations in lyrics, normalised Bible text matching and
 * the camelCase JSON context used with the community server. Each rule is called directly with
 * small inputs, and its result or ArgumentException message is compared with the expected value.
 */
using System.Text.Json;
using CyroLia.Community;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;
using CyroLia.Services;

namespace CyroLia.Tests;

public class RuleTests
{
    private static readonly BibleTranslation Web = BibleTranslation.Available.Single(t => t.Id == "web");
    /// <summary>
    /// BibleCatalog.Books is zero-based, so index 18 is Psalms.
    /// </summary>
    private static readonly BibleBook Psalms = BibleCatalog.Books[18];

    [Fact]
    public void HymnRangesSortByNumberAndRejectBadBounds()
    {
        var hymns = new[] { "12B", "3", "12", "x", "12a", "40" }.Select(n => new HymnEntity { HymnNumber = n }).ToArray();
        // With no bounds, every hymn comes back in its original order.
        Assert.Equal(hymns, PdfExportSelection.Hymns(hymns));
        // Range 1 to 12 keeps hymns whose leading number is in range, sorted by number and then
        // suffix without regard to case: 3, 12, 12a, 12B. "x" has no number and 40 is out of
        // range.
        Assert.Equal(["3", "12", "12a", "12B"], PdfExportSelection.Hymns(hymns, 1, 12).Select(h => h.HymnNumber));
        var error = Assert.Throws<ArgumentException>(() => PdfExportSelection.Hymns(hymns, 5, 2));
        Assert.StartsWith("Enter a positive hymn number From and To", error.Message);
        // A missing From bound is refused just like a reversed one.
        Assert.Throws<ArgumentException>(() => PdfExportSelection.Hymns(hymns, null, 2));
    }

    [Fact]
    public void PassageRangesCheckChaptersAndVerses()
    {
        // Chapters 22 to 24 with verses 5 and 3 give every chapter in between; verse order only
        // matters within one chapter.
        Assert.Equal([22, 23, 24], PdfExportSelection.Chapters(Web, Psalms, 22, 24, 5, 3));
        Assert.StartsWith("Choose an end passage at or after the start",
            Assert.Throws<ArgumentException>(() => PdfExportSelection.Chapters(Web, Psalms, 23, 23, 5, 3)).Message);
        Assert.Equal("This chapter range is not available in the selected translation.",
            Assert.Throws<ArgumentException>(() => PdfExportSelection.Chapters(Web, Psalms, 149, 151, 1, 1)).Message);

        var passage = new BiblePassage("Psalms 23", [new BibleVerse(2, "b"), new BibleVerse(1, "a"), new BibleVerse(3, "c")]);
        // Verses are sorted by number, and a null From starts at the first verse, so 2 then 1 then
        // 3 becomes 1, 2.
        Assert.Equal([1, 2], PdfExportSelection.Verses(passage, null, 2).Select(v => v.Number));
        Assert.Equal("The selected verse does not exist in Psalms 23. Check the verse numbers.",
            Assert.Throws<ArgumentException>(() => PdfExportSelection.Verses(passage, 1, 9)).Message);
        Assert.Equal("The passage range contains no verses.",
            Assert.Throws<ArgumentException>(() => PdfExportSelection.Verses(passage, 3, 1)).Message);
        Assert.Throws<ArgumentException>(() => PdfExportSelection.Verses(new BiblePassage("Psalms 23", []), null, null));
    }

    [Fact]
    public void TabHistoryStepsBackWithoutRepeats()
    {
        var history = new TabNavigationHistory();
        history.Record("MainPage");
        // A single entry has nothing before it.
        Assert.False(history.HasPrevious);
        history.Record("hymns");
        history.Record("bible");
        // Recording the same tab twice in a row keeps only one entry, so one step back from bible
        // reaches hymns.
        history.Record("bible");
        Assert.Equal("hymns", history.TakePrevious());
        Assert.Equal("MainPage", history.TakePrevious());
        // At the oldest entry TakePrevious keeps returning it rather than running out.
        Assert.Equal("MainPage", history.TakePrevious());
    }

    [Fact]
    public void HymnLocationsCountStanzasAndLines()
    {
        // Windows line breaks are accepted, and several blank lines still make one stanza break:
        // two stanzas, with two lines and then one.
        const string lyrics = "One\r\nTwo\r\n\r\n\r\nThree";
        Assert.Equal(["One\nTwo", "Three"], HymnLocations.Stanzas(lyrics));
        Assert.True(HymnLocations.Valid(lyrics, 1, 2));
        Assert.True(HymnLocations.Valid(lyrics, null, null));
        Assert.False(HymnLocations.Valid(lyrics, 2, 2));
        Assert.False(HymnLocations.Valid(lyrics, 3, null));
        // A line without a stanza is refused.
        Assert.False(HymnLocations.Valid(lyrics, null, 1));
    }

    [Fact]
    public void BibleTextMatchIgnoresCaseAndSpacing()
    {
        // Normalising trims the query and collapses any run of whitespace to a single space.
        var query = BibleTextMatch.Normalize("  my \n shepherd ");
        Assert.Equal("my shepherd", query);
        // Matching ignores case and treats a tab in the verse as a space.
        Assert.True(BibleTextMatch.Contains("The LORD is MY\tShepherd", query));
        // A query that normalises to nothing matches no text.
        Assert.False(BibleTextMatch.Contains("anything", BibleTextMatch.Normalize(" ")));
    }

    [Fact]
    public void MemberJsonContextWritesCamelCaseAndReadsBack()
    {
        var request = new SubmitSuggestion("r-1", new Suggestion("starter:1", "ABC", "Wording", 2, null, "Typo"));
        var json = JsonSerializer.Serialize(request, MemberJsonContext.Default.SubmitSuggestion);
        Assert.Contains("\"requestId\":\"r-1\"", json);
        // Property names are written in camelCase, and a null line is written out explicitly.
        Assert.Contains("\"stanza\":2,\"line\":null", json);
        // Reading ignores the case of property names ("REQUESTID"), and an absent line reads back
        // as null, so the record equals the original.
        Assert.Equal(request, JsonSerializer.Deserialize("{\"REQUESTID\":\"r-1\",\"suggestion\":{\"hymnKey\":\"starter:1\",\"sourceHash\":\"ABC\",\"kind\":\"Wording\",\"stanza\":2,\"comment\":\"Typo\"}}",
            MemberJsonContext.Default.SubmitSuggestion));

        var hymn = new SubmitHymn("r-2", new HymnProposal { Title = "New hymn", EventYear = 1990 });
        json = JsonSerializer.Serialize(hymn, MemberJsonContext.Default.SubmitHymn);
        // An unset hymn number is written as an empty string, not omitted.
        Assert.Contains("\"hymn\":{\"number\":\"\",\"title\":\"New hymn\"", json);
        Assert.Equal(hymn.Hymn, JsonSerializer.Deserialize(json, MemberJsonContext.Default.SubmitHymn)!.Hymn);

        var session = new MemberSession(new MemberToken("Bearer", "t", 60, "r"), new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new MemberProfile("a@example.org", "A", MemberProfile.AppManagerRole));
        json = JsonSerializer.Serialize(session, MemberJsonContext.Default.MemberSession);
        Assert.Contains("\"accessToken\":\"t\"", json);
        // The session record, with its token, expiry and profile, survives a round trip unchanged.
        Assert.Equal(session, JsonSerializer.Deserialize(json, MemberJsonContext.Default.MemberSession));
        Assert.Equal(new ApiError("No"), JsonSerializer.Deserialize("{\"error\":\"No\"}", MemberJsonContext.Default.ApiError));
    }
}
