using CyroLia.Models;
using CyroLia.Services;
using MauiHost;
using Server = BibleTextServer.BibleTextServer;

namespace CyroLia.Tests;

public class BibleServiceTests
{
    private static BibleTranslation Translation(string id) => BibleTranslation.Available.Single(t => t.Id == id);
    private static readonly BibleBook John = BibleCatalog.Books[42];

    public BibleServiceTests() => HostStandIn.Start(Directory.CreateTempSubdirectory("cyrolia-").FullName);

    private static Server Offline()
    {
        var server = new Server();
        server.Unavailable.UnionWith(BibleTranslation.Available.Select(t => t.Id));
        return server;
    }

    [Theory]
    [InlineData("BSB")]   // HelloAO, with footnotes
    [InlineData("ylt")]   // GetBible
    [InlineData("kjv")]   // bible-api.com
    public async Task ReadsAChapterThenKeepsItOffline(string id)
    {
        var passage = await new BibleService(new HttpClient(new Server())).ReadChapterAsync(Translation(id), John, 3);

        Assert.Equal("John 3", passage.Reference);
        Assert.Equal([1, 2, 3], passage.Verses.Select(v => v.Number));
        Assert.Equal(Server.VerseText(43, 3, 2), passage.Verses[1].Text);
        Assert.Equal(id == "BSB" ? Server.Footnote(43, 3) : "", passage.Verses[0].SourceNotes);
        Assert.Equal(passage.Verses, (await new BibleService(new HttpClient(Offline())).ReadChapterAsync(Translation(id), John, 3)).Verses);
    }

    [Fact]
    public async Task BundledPsalmReadsWithoutNetworkAndOtherChaptersExplainFailure()
    {
        var service = new BibleService(new HttpClient(Offline()));
        var psalm = await service.ReadChapterAsync(Translation("web"), BibleCatalog.Books[18], 23);
        Assert.Equal("Psalms 23", psalm.Reference);
        Assert.Equal(6, psalm.Verses.Count);
        Assert.StartsWith("Yahweh is my shepherd", psalm.Verses[0].Text);

        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => service.ReadChapterAsync(Translation("web"), BibleCatalog.Books[18], 24));
        Assert.StartsWith("Psalms 24 (World English Bible) is not saved on this device", error.Message);
    }

    [Fact]
    public async Task SavedChaptersGiveTheirBibleNotes()
    {
        var service = new BibleService(new HttpClient(new Server()));
        await service.ReadChapterAsync(Translation("BSB"), John, 3);
        await service.ReadChapterAsync(Translation("kjv"), John, 3);

        var notes = (await service.SavedChaptersAsync())
            .Select(saved => ReferenceCatalog.BibleNotes(saved.File, saved.Passage)).OfType<ReferenceEntry>();
        var entry = Assert.Single(notes);
        Assert.Equal("John 3", entry.Title);
        Assert.Contains(Server.Footnote(43, 3), entry.Details);
    }

    [Fact]
    public async Task SearchFindsHitsInBiblicalOrderAndReusesSavedTexts()
    {
        var server = new Server();
        var folder = Directory.CreateTempSubdirectory("cyrolia-search-").FullName;
        var search = new BibleSearchService(new BibleTextClient(new HttpClient(server)), folder);
        var progress = new List<BibleSearchProgress>();

        var report = await search.SearchAsync("my  SHEPHERD", [Translation("web"), Translation("ylt")], new SyncProgress(progress.Add));

        // Per translation, the stand-in says it in every verse where (book + chapter + verse) % 5 == 2.
        var expected = Enumerable.Range(1, 66).SelectMany(b => Enumerable.Range(1, BibleCatalog.ChapterCounts[b - 1])
            .SelectMany(c => Enumerable.Range(1, Server.VersesPerChapter).Where(v => (b + c + v) % 5 == 2))).Count();
        Assert.Equal(2 * expected, report.TotalMatches);
        Assert.Equal(BibleSearchService.MaxHits, report.Hits.Count);
        Assert.Equal((2, 0), (report.SearchedResources, report.UnavailableResources.Count));
        Assert.Equal(report.Hits.OrderBy(h => (h.Verse.Book, h.Verse.Chapter, h.Verse.Verse)), report.Hits);
        Assert.Equal(("Genesis 3:3", "web", "ylt"), (report.Hits[0].Reference, report.Hits[0].Translation.Id, report.Hits[1].Translation.Id));
        Assert.Equal((2, 2), (progress[^1].Completed, progress[^1].Total));

        var requests = server.Requests.Count;
        Assert.Equal(report.TotalMatches, (await search.SearchAsync("shepherd", [Translation("web"), Translation("ylt")])).TotalMatches);
        Assert.Equal(requests, server.Requests.Count);
    }

    [Fact]
    public async Task SearchReportsAnUnavailableSourceAndSearchesTheRest()
    {
        var server = new Server { Unavailable = { "kjv" } };
        var search = new BibleSearchService(new BibleTextClient(new HttpClient(server)), Directory.CreateTempSubdirectory().FullName);

        var report = await search.SearchAsync("shepherd", [Translation("kjv"), Translation("asv")]);

        Assert.Equal(["King James Version"], report.UnavailableResources);
        Assert.Equal(1, report.SearchedResources);
        Assert.All(report.Hits, hit => Assert.Equal("asv", hit.Translation.Id));
        using var cancelled = new CancellationTokenSource();
        cancelled.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => search.SearchAsync("shepherd", [Translation("asv")], null, cancelled.Token));
    }

    private sealed class SyncProgress(Action<BibleSearchProgress> report) : IProgress<BibleSearchProgress>
    {
        public void Report(BibleSearchProgress value) => report(value);
    }
}
