/*
 * Holds an editable copy of one hymn for the add and edit pages. Each field is a bindable
 * property: Fill copies an entity into them, and ApplyTo writes them back trimmed and stamps the
 * update time. The derived view models check the required fields, then apply, then save, in that
 * order. Picking a recording copies the file into the app data folder, and the form keeps the
 * copy's path, not the picked one.
 */
using System.Windows.Input;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;

namespace CyroLia.ViewModels;

/// <summary>The fields and pickers the add and edit forms share.</summary>
public abstract class HymnFormViewModel : ViewModelBase
{
    /// <summary>
    /// Give a blank form. Denomination starts at the shared collection, category and language have
    /// explicit starting values, and the other enums start at their zero value.
    /// </summary>
    private string _hymnNumber = "", _denomination = HymnCollections.Shared, _collectionTitle = "", _edition = "",
        _wordingNotes = "", _title = "", _alternateTitle = "", _scriptureReference = "", _lyricsBy = "", _musicBy = "",
        _publisher = "", _sourceUrl = "", _sourceCredit = "", _lyrics = "";
    /// <summary>
    /// Null means no recording; HasPianoTune also treats a blank path as none.
    /// </summary>
    private string? _pianoTunePath;
    private HymnCategories _category = HymnCategories.Hymn;
    private HymnThemes _theme;
    private HymnMeters _meter;
    private HymnKeySignatures _keySignature;
    private HymnLanguages _language = HymnLanguages.English;
    private CopyrightStatuses _copyrightStatus;

    protected HymnFormViewModel(IHymnRepository repository)
    {
        Repository = repository;
        PickPianoTuneCommand = new Command(async () => await PickPianoTuneAsync());
    }

    protected IHymnRepository Repository { get; }

    public IReadOnlyList<string> Denominations => HymnCollections.Denominations;
    /// <summary>
    /// Each picker lists every value of its enum, read once when the form is created.
    /// </summary>
    public IReadOnlyList<HymnCategories> Categories { get; } = Enum.GetValues<HymnCategories>();
    public IReadOnlyList<HymnThemes> Themes { get; } = Enum.GetValues<HymnThemes>();
    public IReadOnlyList<HymnMeters> Meters { get; } = Enum.GetValues<HymnMeters>();
    public IReadOnlyList<HymnKeySignatures> KeySignatures { get; } = Enum.GetValues<HymnKeySignatures>();
    public IReadOnlyList<HymnLanguages> Languages { get; } = Enum.GetValues<HymnLanguages>();
    public IReadOnlyList<CopyrightStatuses> CopyrightStatuses { get; } = Enum.GetValues<CopyrightStatuses>();

    public string HymnNumber { get => _hymnNumber; set => Set(ref _hymnNumber, value); }
    public string Denomination { get => _denomination; set => Set(ref _denomination, value); }
    public string CollectionTitle { get => _collectionTitle; set => Set(ref _collectionTitle, value); }
    public string Edition { get => _edition; set => Set(ref _edition, value); }
    public string WordingNotes { get => _wordingNotes; set => Set(ref _wordingNotes, value); }
    public string Title { get => _title; set => Set(ref _title, value); }
    public string AlternateTitle { get => _alternateTitle; set => Set(ref _alternateTitle, value); }
    public string ScriptureReference { get => _scriptureReference; set => Set(ref _scriptureReference, value); }
    public string LyricsBy { get => _lyricsBy; set => Set(ref _lyricsBy, value); }
    public string MusicBy { get => _musicBy; set => Set(ref _musicBy, value); }
    public string Publisher { get => _publisher; set => Set(ref _publisher, value); }
    public string SourceUrl { get => _sourceUrl; set => Set(ref _sourceUrl, value); }
    public string SourceCredit { get => _sourceCredit; set => Set(ref _sourceCredit, value); }
    public string Lyrics { get => _lyrics; set => Set(ref _lyrics, value); }
    public HymnCategories Category { get => _category; set => Set(ref _category, value); }
    public HymnThemes Theme { get => _theme; set => Set(ref _theme, value); }
    public HymnMeters Meter { get => _meter; set => Set(ref _meter, value); }
    public HymnKeySignatures KeySignature { get => _keySignature; set => Set(ref _keySignature, value); }
    public HymnLanguages Language { get => _language; set => Set(ref _language, value); }
    public CopyrightStatuses CopyrightStatus { get => _copyrightStatus; set => Set(ref _copyrightStatus, value); }

    public ICommand PickPianoTuneCommand { get; }

    public string? PianoTunePath
    {
        get => _pianoTunePath;
        // Only the form and its derived classes change the path. The two dependent properties are
        // announced only when the value really changes.
        protected set
        {
            if (Set(ref _pianoTunePath, value))
            {
                OnPropertyChanged(nameof(PianoTuneFileName));
                OnPropertyChanged(nameof(HasPianoTune));
            }
        }
    }

    /// <summary>
    /// The null-forgiving operator relies on HasPianoTune having already checked that the path is
    /// not blank.
    /// </summary>
    public string PianoTuneFileName => HasPianoTune ? Path.GetFileName(PianoTunePath)! : "No recording attached";
    public bool HasPianoTune => !string.IsNullOrWhiteSpace(PianoTunePath);

    /// <summary>
    /// A missing author, composer or publisher becomes an empty string, so the text fields never
    /// hold null. The denomination passes through Normalize here and again in ApplyTo.
    /// </summary>
    protected void Fill(HymnEntity hymn)
    {
        (HymnNumber, Denomination, CollectionTitle, Edition, WordingNotes) =
            (hymn.HymnNumber, HymnCollections.Normalize(hymn.Denomination), hymn.CollectionTitle, hymn.Edition, hymn.WordingNotes);
        (Title, AlternateTitle, ScriptureReference, LyricsBy, MusicBy, Publisher) =
            (hymn.Title, hymn.AlternateTitle, hymn.ScriptureReference, hymn.LyricsBy ?? "", hymn.MusicBy ?? "", hymn.Publisher ?? "");
        (SourceUrl, SourceCredit, Lyrics, PianoTunePath) = (hymn.SourceUrl, hymn.SourceCredit, hymn.Lyrics, hymn.PianoTunePath);
        (Category, Theme, Meter, KeySignature, Language, CopyrightStatus) =
            (hymn.Category, hymn.Theme, hymn.Meter, hymn.KeySignature, hymn.Language, hymn.CopyrightStatus);
    }

    /// <summary>
    /// Every text field except the recording path is trimmed, so "  Amazing Grace " is stored as
    /// "Amazing Grace"; the enums are copied as they are.
    /// </summary>
    protected void ApplyTo(HymnEntity hymn)
    {
        (hymn.HymnNumber, hymn.Denomination, hymn.CollectionTitle, hymn.Edition, hymn.WordingNotes) =
            (HymnNumber.Trim(), HymnCollections.Normalize(Denomination), CollectionTitle.Trim(), Edition.Trim(), WordingNotes.Trim());
        (hymn.Title, hymn.AlternateTitle, hymn.ScriptureReference, hymn.LyricsBy, hymn.MusicBy, hymn.Publisher) =
            (Title.Trim(), AlternateTitle.Trim(), ScriptureReference.Trim(), LyricsBy.Trim(), MusicBy.Trim(), Publisher.Trim());
        (hymn.SourceUrl, hymn.SourceCredit, hymn.Lyrics, hymn.PianoTunePath) = (SourceUrl.Trim(), SourceCredit.Trim(), Lyrics.Trim(), PianoTunePath);
        (hymn.Category, hymn.Theme, hymn.Meter, hymn.KeySignature, hymn.Language, hymn.CopyrightStatus) =
            (Category, Theme, Meter, KeySignature, Language, CopyrightStatus);
        // Every apply counts as an update, including the first one on a brand-new hymn, and the
        // time is stored in UTC.
        hymn.DateLastUpdated = DateTime.UtcNow;
    }

    /// <summary>Shows an alert naming the missing required fields (Title, Lyrics); false when any is missing.</summary>
    protected async Task<bool> CheckRequiredAsync()
    {
        // Only Title and Lyrics are required, and whitespace alone counts as missing. With both
        // blank the alert reads "Please enter the Title and Lyrics."
        var missing = new[] { ("Title", Title), ("Lyrics", Lyrics) }
            .Where(field => string.IsNullOrWhiteSpace(field.Item2)).Select(field => field.Item1).ToArray();
        if (missing.Length > 0)
            await Alert("Missing details", $"Please enter the {string.Join(" and ", missing)}.");
        return missing.Length == 0;
    }

    private async Task PickPianoTuneAsync()
    {
        // A dismissed picker returns null and leaves the current recording in place.
        var picked = await FilePicker.Default.PickAsync(new PickOptions { PickerTitle = "Choose a recording (WAV or MP3)" });
        if (picked is not null)
            PianoTunePath = await CopyRecordingAsync(picked);
    }

    /// <summary>Copies a picked recording under the app data folder and returns its path.</summary>
    public static async Task<string> CopyRecordingAsync(FileResult picked)
    {
        // CreateDirectory also returns the folder when it already exists, so every call can use
        // this line unchanged.
        var folder = Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "recordings")).FullName;
        // A fresh GUID name keeps copies from overwriting each other while keeping the picked
        // file's extension, so "hymn.mp3" becomes 32 hex digits followed by ".mp3".
        var target = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(picked.FileName));
        // Both streams stay open until the method ends, after the copy has finished.
        await using var source = File.OpenRead(picked.FullPath);
        await using var copy = File.Create(target);
        await source.CopyToAsync(copy);
        return target;
    }
}
