/*
 * SQLite row for one hymn or service text, with indexed columns for lookup and [Ignore] computed
 * properties that derive display text and a catalog key from the stored fields. These computed
 * properties are recalculated on each access and are not stored as table columns.
 */
using SQLite;

namespace CyroLia.Infrastructure.Database.Entities;

[Table("Hymns")]
public class HymnEntity
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public string HymnNumber { get; set; } = string.Empty;

    [Indexed]
    public string Title { get; set; } = string.Empty;

    [Indexed]
    public string AlternateTitle { get; set; } = string.Empty;

    [Indexed]
    public HymnCategories Category { get; set; } = HymnCategories.Unknown;

    [Indexed]
    public HymnThemes Theme { get; set; } = HymnThemes.Unknown;

    [Indexed]
    public HymnMeters Meter { get; set; } = HymnMeters.Unknown;

    [Indexed]
    public HymnKeySignatures KeySignature { get; set; } = HymnKeySignatures.Unknown;

    [Indexed]
    public HymnLanguages Language { get; set; } = HymnLanguages.English;

    [Indexed]
    public CopyrightStatuses CopyrightStatus { get; set; } = CopyrightStatuses.Unknown;

    [Indexed]
    public string ScriptureReference { get; set; } = string.Empty;

    public string Lyrics { get; set; } = string.Empty;

    public DateTime DateLastUpdated { get; set; } = DateTime.UtcNow;

    // Credit for the words.
    public string LyricsBy { get; set; }

    // Credit for the music / tune, kept apart from LyricsBy.
    public string MusicBy { get; set; }

    [Indexed]
    public string Denomination { get; set; } = "Shared / interdenominational";

    [Indexed]
    public string CollectionTitle { get; set; } = "";

    public string Edition { get; set; } = "";

    public string Publisher { get; set; }

    public string WordingNotes { get; set; } = "";

    [Indexed]
    public string SourceKey { get; set; } = "";

    public string SourceUrl { get; set; } = "";

    public string SourceCredit { get; set; } = "";

    public string SourceTextHash { get; set; } = "";

    /// <summary>
    /// Uses SourceKey when it has text; otherwise only the three listed shared starter hymns get a
    /// key (number "2" titled "Holy, Holy, Holy" gives "starter:2"), and any other unsourced row
    /// gets an empty key.
    /// </summary>
    [Ignore]
    public string CatalogKey =>
        string.IsNullOrWhiteSpace(SourceKey)
            ? Denomination == "Shared / interdenominational"
                && ((HymnNumber == "1" && Title == "Amazing Grace")
                    || (HymnNumber == "2" && Title == "Holy, Holy, Holy")
                    || (HymnNumber == "3" && Title == "Doxology"))
                    ? "starter:" + HymnNumber
                    : ""
            : SourceKey;

    public string ServiceEvent { get; set; } = "";

    public int EventYear { get; set; }

    public int EventMonth { get; set; }

    public int PublicationRevision { get; set; }

    // A missing or impossible historical date must never become January 1 of year one.
    [Ignore] public bool HasEventYear => EventYear is >= 1 and <= 9999;
    [Ignore] public bool HasEventMonth => HasEventYear && EventMonth is >= 1 and <= 12;
    /// <summary>
    /// A month counts only with a valid year, so year 0 with month 5 shows "Date unspecified" and
    /// 2020 with month 13 shows just "2020".
    /// </summary>
    [Ignore] public string EventDateDisplay =>
        !HasEventYear ? "Date unspecified" :
        HasEventMonth ? new DateTime(EventYear, EventMonth, 1).ToString("MMMM yyyy") :
        EventYear.ToString();

    public string PianoTunePath { get; set; }

    /// <summary>
    /// Blank or whitespace-only numbers are shown as a dash instead of the raw text.
    /// </summary>
    [Ignore] public bool IsUnnumbered => string.IsNullOrWhiteSpace(HymnNumber);
    [Ignore] public string NumberDisplay => IsUnnumbered ? "—" : HymnNumber;

    /// <summary>
    /// A valid event year takes precedence over category. Otherwise hymns and liturgy get a
    /// provenance suffix: keys starting with "community:" mark member contributions, an empty key
    /// adds nothing, sourced public-domain text is a historical edition, and anything else is
    /// supplied text.
    /// </summary>
    [Ignore]
    public string LibraryCaption => HasEventYear
        ? $"{EventDateDisplay} · {ServiceEvent} · {Language}"
        : Category is HymnCategories.Hymn or HymnCategories.Liturgy
        ? $"{Language}{(SourceKey.StartsWith("community:", System.StringComparison.Ordinal)
            ? " · Member contribution"
            : string.IsNullOrEmpty(SourceKey)
            ? ""
            : CopyrightStatus == CopyrightStatuses.PublicDomain
            ? " · Historical edition"
            : " · Supplied text")}"
        : $"{Language} · {Category}";

    /// <summary>
    /// The edition is appended and trailing spaces and dots are trimmed, so "Hymnal" with an empty
    /// Edition becomes "Hymnal · " and then just "Hymnal"; without a title, the normalized
    /// denomination is shown.
    /// </summary>
    [Ignore]
    public string CollectionDisplay => !string.IsNullOrWhiteSpace(CollectionTitle)
        ? (CollectionTitle + " · " + Edition).TrimEnd(' ', '·')
        : CyroLia.Models.HymnCollections.Normalize(Denomination);
}
