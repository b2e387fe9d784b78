using CyroLia.Infrastructure.Database.Entities;

namespace CyroLia.Models;

/// <summary>File is the tune's piano clip among the app's package files.</summary>
public sealed record HymnTune(string Name, string Credit, string SourceUrl, string File, params string[] Titles);

/// <summary>
/// Public-domain tunes with a piano accompaniment, each matched to the hymns sung to it by title.
/// </summary>
public static class HymnTuneCatalog
{
    private const string OpenHymnal = "https://openhymnal.org/";

    public static readonly HymnTune NewBritain = new("New Britain",
        "Tune: NEW BRITAIN, American folk melody (Virginia Harmony, 1831). Piano accompaniment from the Open Hymnal Project.",
        OpenHymnal, "tunes/new_britain.wav", "Amazing Grace");

    public static readonly HymnTune Nicaea = new("Nicaea",
        "Tune: NICAEA, John Bacchus Dykes (1861). Piano accompaniment from the Open Hymnal Project.",
        OpenHymnal, "tunes/nicaea.wav", "Holy, Holy, Holy");

    public static readonly HymnTune OldHundredth = new("Old Hundredth",
        "Tune: OLD HUNDREDTH, Louis Bourgeois (Genevan Psalter, 1551). Piano accompaniment from the Open Hymnal Project.",
        OpenHymnal, "tunes/old_hundredth.wav", "Doxology", "All People That on Earth Do Dwell");

    public static readonly HymnTune DukeStreet = new("Duke Street",
        "Tune: DUKE STREET, attributed to John Hatton (1793). Piano accompaniment from the Open Hymnal Project.",
        OpenHymnal, "tunes/duke_street.wav", "Jesus Shall Reign");

    public static readonly HymnTune Coronation = new("Coronation",
        "Tune: CORONATION, Oliver Holden (1793). Piano accompaniment from the Open Hymnal Project.",
        OpenHymnal, "tunes/coronation.wav", "All Hail the Power of Jesus' Name");

    private static readonly HymnTune[] Tunes = [NewBritain, Nicaea, OldHundredth, DukeStreet, Coronation];

    /// <summary>The tune whose hymn title matches, ignoring case; null when none does.</summary>
    public static HymnTune? Find(HymnEntity hymn) =>
        Tunes.FirstOrDefault(tune => tune.Titles.Any(title =>
            title.Equals(hymn.Title.Trim(), StringComparison.OrdinalIgnoreCase)));
}
