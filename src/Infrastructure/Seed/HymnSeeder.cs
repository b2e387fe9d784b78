/*
 * Fills the hymn store in two stages under a process-wide gate. When the repository holds no
 * hymns, three sample hymns are added in one batch. Then every embedded resource whose name
 * contains ".HymnPacks." and ends in ".json" is deserialized as a list of BundledHymn. Each list
 * is passed to ImportBundledAsync, whose receipts keep repeat runs from inserting duplicates.
 */
using System.Text.Json;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;

namespace CyroLia.Infrastructure.Seed;

public static class HymnSeeder
{
    /// <summary>
    /// Static, so concurrent SeedAsync calls run one after another. Two callers can then never both
    /// see an empty store and each add the samples.
    /// </summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);

    public static async Task SeedAsync(IHymnRepository repository)
    {
        await Gate.WaitAsync();
        try
        {
            // The test counts all hymns, so a store whose hymns were all deleted gets the samples
            // again on the next run.
            if (!await repository.AnyAsync())
            {
                var sampleHymns = new[]
                {
                    new HymnEntity
                    {
                        HymnNumber = "1",
                        Title = "Amazing Grace",
                        Category = HymnCategories.Worship,
                        Theme = HymnThemes.Grace,
                        LyricsBy = "John Newton",
                        CopyrightStatus = CopyrightStatuses.PublicDomain,
                        ScriptureReference = "Ephesians 2:8",
                        Lyrics =
@"Amazing grace! how sweet the sound,
That saved a wretch like me!
I once was lost, but now am found,
Was blind, but now I see.

’Twas grace that taught my heart to fear,
And grace my fears relieved;
How precious did that grace appear
The hour I first believed!

Through many dangers, toils and snares,
I have already come;
’Tis grace hath brought me safe thus far,
And grace will lead me home.

The Lord has promised good to me,
His word my hope secures;
He will my shield and portion be,
As long as life endures.

Yea, when this flesh and heart shall fail,
And mortal life shall cease,
I shall possess, within the veil,
A life of joy and peace.

The earth shall soon dissolve like snow,
The sun forbear to shine;
But God, who called me here below,
Will be forever mine."
                    },
                    new HymnEntity
                    {
                        HymnNumber = "2",
                        Title = "Holy, Holy, Holy",
                        Category = HymnCategories.Adoration,
                        Theme = HymnThemes.Trinity,
                        LyricsBy = "Reginald Heber",
                        CopyrightStatus = CopyrightStatuses.PublicDomain,
                        ScriptureReference = "Revelation 4:8",
                        Lyrics =
@"Holy, holy, holy! Lord God Almighty!
Early in the morning our song shall rise to Thee;
Holy, holy, holy! merciful and mighty!
God in three Persons, blessed Trinity!

Holy, holy, holy! all the saints adore Thee,
Casting down their golden crowns around the glassy sea;
Cherubim and seraphim falling down before Thee,
Which wert, and art, and evermore shalt be.

Holy, holy, holy! though the darkness hide Thee,
Though the eye of sinful man Thy glory may not see;
Only Thou art holy; there is none beside Thee,
Perfect in power, in love, and purity.

Holy, holy, holy! Lord God Almighty!
All Thy works shall praise Thy name, in earth, and sky, and sea;
Holy, holy, holy! merciful and mighty!
God in three Persons, blessed Trinity!"
                    },
                    new HymnEntity
                    {
                        HymnNumber = "3",
                        Title = "Doxology",
                        Category = HymnCategories.Doxology,
                        Theme = HymnThemes.Praise,
                        LyricsBy = "Thomas Ken",
                        CopyrightStatus = CopyrightStatuses.PublicDomain,
                        ScriptureReference = "Psalm 150:6",
                        Lyrics =
"""
Praise God, from whom all blessings flow;
Praise Him, all creatures here below;
Praise Him above, ye heavenly host;
Praise Father, Son, and Holy Ghost.
Amen.
"""
                    }
                };
                // The samples get no import receipts. Only the empty-store check above keeps them
                // from being added twice.
                await repository.AddManyAsync(sampleHymns);
            }
            var bundle = typeof(HymnSeeder).Assembly;
            // Packs import in sorted name order. When two packs share a source key, the first one
            // inserts it and later ones can only update it.
            foreach (var name in bundle.GetManifestResourceNames()
                .Where(n => n.Contains(".HymnPacks.") && n.EndsWith(".json")).Order())
            {
                // A missing stream or null JSON throws with the resource name and stops the loop.
                // Packs already imported stay committed, because each import is its own
                // transaction.
                await using var stream = bundle.GetManifestResourceStream(name)
                    ?? throw new InvalidDataException(name);
                // Uses the source-generated BundledHymnJsonContext metadata rather than
                // reflection-based serialization.
                var bundled = await JsonSerializer.DeserializeAsync<List<BundledHymn>>(
                    stream, BundledHymnJsonContext.Default.ListBundledHymn)
                    ?? throw new InvalidDataException(name);
                await repository.ImportBundledAsync(bundled.Select(h => h.ToEntity()));
            }
        }
        finally
        {
            // Released in finally so a failed seed does not block later calls.
            Gate.Release();
        }
    }
}
