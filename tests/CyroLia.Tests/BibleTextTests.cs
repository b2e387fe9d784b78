/*
 * Checks the Bible text client against an in-process test server, passed to HttpClient as its
 * message handler, that serves one body per source format. The theory downloads each format in
 * full and checks the verse count, the first and last verse and the source notes. The fact
 * corrupts bodies fetched through Body and reparses them through Parse, expecting each to be
 * refused. Translation looks up a translation by its exact id and throws if the id is not listed
 * once.
 */
using System.Text;
using System.Xml.Linq;
using CyroLia.Models;
using CyroLia.Services;
using Server = BibleTextServer.BibleTextServer;

namespace CyroLia.Tests;

public class BibleTextTests
{
    private static BibleTranslation Translation(string id) => BibleTranslation.Available.Single(t => t.Id == id);

    private static async Task<string> Body(string id) =>
        await new HttpClient(new Server()).GetStringAsync(BibleTextClient.SourceUrl(Translation(id)));

    private static Task<BibleTextResource> Parse(string body, string id) =>
        BibleTextClient.ParseAsync(new MemoryStream(Encoding.UTF8.GetBytes(body)), Translation(id), CancellationToken.None);

    [Theory]
    [InlineData("web")]   // USFX
    [InlineData("kjv")]   // OSIS
    [InlineData("asv")]   // Zefania
    [InlineData("bbe")]   // USFX without closing tags
    [InlineData("BSB")]   // HelloAO
    [InlineData("ylt")]   // GetBible
    public async Task DownloadsAndValidatesEachSourceFormat(string id)
    {
        var resource = await new BibleTextClient(new HttpClient(new Server())).DownloadAsync(Translation(id), CancellationToken.None);

        Assert.Equal(id, resource.TranslationId);
        // Every one of the 1189 chapters must arrive with the server's fixed number of verses, so
        // a single dropped chapter changes this count.
        Assert.Equal(1189 * Server.VersesPerChapter, resource.Verses.Count);
        var first = resource.Verses[0];
        Assert.Equal((1, 1, 1, Server.VerseText(1, 1, 1)), (first.Book, first.Chapter, first.Verse, first.Text));
        // Only the BSB source carries footnotes into SourceNotes; every other format leaves it
        // empty.
        Assert.Equal(id == "BSB" ? Server.Footnote(1, 1) : "", first.SourceNotes);
        // The last verse must be Revelation 22:3, which confirms that parsing reached the end of
        // the last book.
        Assert.Equal((66, 22, 3), (resource.Verses[^1].Book, resource.Verses[^1].Chapter, resource.Verses[^1].Verse));
    }

    [Fact]
    public async Task RejectsMissingChaptersMismatchedIdsAndCutFiles()
    {
        var zefania = XDocument.Parse(await Body("asv"));
        // Removes Psalms 23 (book 19, chapter 23 in the Zefania numbering) so that the chapter
        // check names the missing chapter.
        zefania.Descendants("CHAPTER").First(c => c.Parent!.Attribute("bnumber")!.Value == "19" && c.Attribute("cnumber")!.Value == "23").Remove();
        Assert.Equal("Incomplete Bible resource: Psalms 23.",
            (await Assert.ThrowsAsync<InvalidDataException>(() => Parse(zefania.ToString(), "asv"))).Message);

        var helloAo = await Body("BSB");
        // A body whose id names another translation is refused even though the verses themselves
        // are intact.
        await Assert.ThrowsAsync<InvalidDataException>(() => Parse(helloAo.Replace("\"id\":\"BSB\"", "\"id\":\"KJV\""), "BSB"));

        var bbe = await Body("bbe");
        // Cuts the body off just before Revelation begins; this format has no closing tags, so the
        // parser itself must notice that the source stopped early.
        var cut = bbe[..bbe.LastIndexOf("<book id=\"REV\">", StringComparison.Ordinal)];
        Assert.Equal("Incomplete BBE source.", (await Assert.ThrowsAsync<InvalidDataException>(() => Parse(cut, "bbe"))).Message);

        // The verses are out of order (1:1:2 before 1:1:1), and Validate refuses the resource.
        var repeated = new BibleTextResource("web", [new(1, 1, 2, "b"), new(1, 1, 1, "a")]);
        Assert.Throws<InvalidDataException>(() => BibleTextClient.Validate(repeated, Translation("web")));
    }
}
