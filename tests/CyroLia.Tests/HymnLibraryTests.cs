/*
 * Checks the hymn repository and the seeder on a fresh SQLite library for each test. Seeding adds
 * the starter samples (empty SourceKey) and the bundled pack (keyed hymns whose SourceTextHash is
 * the hash of their lyrics). A later seeding uses that hash to tell pack wording the user left
 * alone, which it revises, from wording the user edited, which it keeps, and it does not bring
 * back hymns the user deleted. Search tests cover trimming, matching by reference, and hiding
 * community hymns until they are published.
 */
using System.Security.Cryptography;
using System.Text;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Infrastructure.Repositories;
using CyroLia.Infrastructure.Seed;
using MauiHost;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyroLia.Tests;

public class HymnLibraryTests
{
    /// <summary>
    /// Each call initialises the SQLite provider and starts the host on a new temporary folder
    /// before opening the database, so each test begins with an empty library.
    /// </summary>
    internal static HymnRepository NewRepository()
    {
        SQLitePCL.Batteries.Init();
        HostStandIn.Start(Directory.CreateTempSubdirectory("cyrolia-").FullName);
        return new HymnRepository(new ZalreVikDatabase(DatabaseConstants.DatabasePath));
    }

    /// <summary>
    /// Produces uppercase hex SHA-256 of the UTF-8 text, the same form as the stored
    /// SourceTextHash.
    /// </summary>
    private static string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));

    [Fact]
    public async Task SeedingAddsSamplesAndPackOnceAndKeepsDeletions()
    {
        var repository = NewRepository();
        await HymnSeeder.SeedAsync(repository);
        var first = await repository.GetAllAsync();
        Assert.Contains(first, h => h.Title == "Amazing Grace" && h.SourceKey == "");
        var bundled = first.Where(h => h.SourceKey != "").ToArray();
        Assert.NotEmpty(bundled);
        Assert.All(bundled, h => Assert.Equal(Hash(h.Lyrics), h.SourceTextHash));

        // Seeding a second time must add no duplicates.
        await HymnSeeder.SeedAsync(repository);
        Assert.Equal(first.Count, await repository.CountAsync());

        var deleted = bundled[0];
        await repository.DeleteAsync(deleted.Id);
        // The deleted pack hymn stays gone after a reseed, so the total drops by exactly one.
        await HymnSeeder.SeedAsync(repository);
        Assert.DoesNotContain(await repository.GetAllAsync(), h => h.SourceKey == deleted.SourceKey);
        Assert.Equal(first.Count - 1, await repository.CountAsync());
    }

    [Fact]
    public async Task SeedingRevisesUnchangedWordingAndKeepsEditedWording()
    {
        var repository = NewRepository();
        await HymnSeeder.SeedAsync(repository);
        var bundled = (await repository.GetAllAsync()).Where(h => h.SourceKey != "").ToArray();
        var (unchanged, edited) = (bundled[0], bundled[1]);
        var packLyrics = unchanged.Lyrics;

        // An older pack's wording, stored as imported and never edited.
        unchanged.Lyrics = "Older wording";
        // Lyrics that still match their stored hash count as untouched, so the seeder may replace
        // them with the pack's wording.
        unchanged.SourceTextHash = Hash(unchanged.Lyrics);
        await repository.UpdateAsync(unchanged);
        // Wording the user edited after an older import.
        edited.SourceTextHash = Hash("Older wording");
        edited.Lyrics = "My own wording";
        await repository.UpdateAsync(edited);

        await HymnSeeder.SeedAsync(repository);

        var revised = await repository.GetByIdAsync(unchanged.Id);
        Assert.Equal(packLyrics, revised!.Lyrics);
        Assert.Equal(Hash(packLyrics), revised.SourceTextHash);
        Assert.Equal("My own wording", (await repository.GetByIdAsync(edited.Id))!.Lyrics);
    }

    [Fact]
    public async Task ImportWithoutSourceKeyAddsNothing()
    {
        var repository = NewRepository();
        var pack = new[] { new HymnEntity { Title = "Kept out", SourceKey = "pd:kept-out" }, new HymnEntity { Title = "No key" } };
        // One hymn without a source key makes the whole import fail, and the check below shows
        // that even the keyed hymn was not stored.
        await Assert.ThrowsAsync<InvalidDataException>(() => repository.ImportBundledAsync(pack));
        Assert.False(await repository.AnyAsync());
    }

    [Fact]
    public async Task SearchMatchesTextAndHidesHeldHymns()
    {
        var repository = NewRepository();
        await HymnSeeder.SeedAsync(repository);
        // A hymn with a community key and no publication revision is held and must not appear in
        // search.
        var held = new HymnEntity { Title = "Grace upon grace", Lyrics = "grace", SourceKey = "community:1" };
        await repository.AddAsync(held);

        // Surrounding spaces are ignored and case does not matter: " grace " finds "Amazing
        // Grace".
        var results = await repository.SearchAsync(" grace ");
        Assert.Contains(results, h => h.Title == "Amazing Grace");
        Assert.DoesNotContain(results, h => h.Id == held.Id);
        Assert.DoesNotContain(await repository.SearchAsync(null), h => h.Id == held.Id);
        // A query by scripture reference also finds the seeded Amazing Grace.
        Assert.Contains(await repository.SearchAsync("Ephesians 2"), h => h.Title == "Amazing Grace");

        // An AppManager's save publishes the hymn, which releases it.
        held.PublicationRevision = 1;
        await repository.UpdateAsync(held);
        Assert.Contains(await repository.SearchAsync("grace"), h => h.Id == held.Id);
    }
}
