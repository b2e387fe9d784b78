/*
 * Exports hymns and Bible passages to PDF through PdfExporter and reads the text back with PdfPig
 * to check content and order. Each expected fragment's position in the text is looked up, so a
 * missing fragment shows as -1 and an order that is out of sequence fails when the positions are
 * compared with their sorted copy.
 */
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Infrastructure.Seed;
using CyroLia.Models;
using CyroLia.Services;
using UglyToad.PdfPig;
using Server = BibleTextServer.BibleTextServer;

namespace CyroLia.Tests;

public class PdfExportTests
{
    private static string Text(string file)
    {
        using var document = PdfDocument.Open(file);
        // Joins the text of every page with newlines so a single IndexOf can search across page
        // breaks.
        return string.Join("\n", document.GetPages().Select(page => page.Text));
    }

    [Fact]
    public async Task ExportsTheHymnsInTheRangeInOrder()
    {
        var repository = HymnLibraryTests.NewRepository();
        await HymnSeeder.SeedAsync(repository);
        // Adds hymn "3a" with a title containing characters the PDF text does not keep; the
        // expected "Psalm S?" shows Ș coming out as S and 神 as ?.
        var shown = (await repository.GetAllAsync()).Append(new HymnEntity { HymnNumber = "3a", Title = "Psalm Ș神", Lyrics = "Line" });

        // The range 2 to 3 also takes in "3a", whose number starts with 3.
        var file = await new PdfExporter(new BibleService(new HttpClient())).ExportHymnsAsync(shown, 2, 3);

        Assert.StartsWith(FileSystem.CacheDirectory, file);
        var text = Text(file);
        var order = new[] { "2 · Holy, Holy, Holy", "Early in the morning our song shall rise to Thee;", "3 · Doxology", "3a · Psalm S?" }
            .Select(part => text.IndexOf(part, StringComparison.Ordinal)).ToArray();
        Assert.DoesNotContain(-1, order);
        // Positions already in ascending order mean the hymns and their lines were printed in that
        // order.
        Assert.Equal(order.Order(), order);
        Assert.DoesNotContain("Amazing Grace", text);
    }

    [Fact]
    public async Task ExportsAPassageAcrossChaptersWithItsAttribution()
    {
        // Starts the host on a fresh temporary folder before the exporter runs.
        MauiHost.HostStandIn.Start(Directory.CreateTempSubdirectory("cyrolia-").FullName);
        var kjv = BibleTranslation.Available.Single(t => t.Id == "kjv");
        var exporter = new PdfExporter(new BibleService(new HttpClient(new Server())));

        // Books[42] is John (zero-based), exported from 3:2 to 4:1 across the chapter break.
        var text = Text(await exporter.ExportPassageAsync(kjv, BibleCatalog.Books[42], 3, 2, 4, 1));

        var order = new[] { "John 3:2–4:1", $"2 {Server.VerseText(43, 3, 2)}", $"3 {Server.VerseText(43, 3, 3)}", $"1 {Server.VerseText(43, 4, 1)}", "King James Version (1611" }
            .Select(part => text.IndexOf(part, StringComparison.Ordinal)).ToArray();
        Assert.DoesNotContain(-1, order);
        Assert.Equal(order.Order(), order);
        // Verse 3:1 lies before the start and must not be printed.
        Assert.DoesNotContain($"1 {Server.VerseText(43, 3, 1)}", text);
    }

    [Fact]
    public async Task SelectionErrorsReachTheCaller()
    {
        var exporter = new PdfExporter(new BibleService(new HttpClient(new Server())));
        var web = BibleTranslation.Available.Single(t => t.Id == "web");
        Assert.StartsWith("Enter a positive hymn number From and To",
            (await Assert.ThrowsAsync<ArgumentException>(() => exporter.ExportHymnsAsync([], 5, 2))).Message);
        Assert.StartsWith("Choose an end passage at or after the start",
            (await Assert.ThrowsAsync<ArgumentException>(() => exporter.ExportPassageAsync(web, BibleCatalog.Books[42], 4, 1, 3, 1))).Message);
    }
}
