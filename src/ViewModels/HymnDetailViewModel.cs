/*
 * Runs a hymn's reading page. Loading a hymn by id fills the bound texts, splits the lyrics into
 * stanzas and builds one audio player, from a recording file on the device or else from a packaged
 * tune clip. Play, pause, seek and stop act on that player, while a dispatcher timer polls it
 * every 250 ms to move the progress bar and the time label. Reading aloud uses text to speech with
 * a cancellation source that also marks whether speech is running. Attaching a recording copies
 * the file, saves its path on the hymn and rebuilds the player.
 */
using System.Windows.Input;
using CyroLia.Community;
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;
using Plugin.Maui.Audio;

namespace CyroLia.ViewModels;

/// <summary>
/// One hymn to read and listen to: its stanzas, a piano accompaniment (the hymn's own recording,
/// else its tune's clip), read aloud, and attaching a recording.
/// </summary>
public sealed class HymnDetailViewModel : ViewModelBase
{
    private readonly IHymnRepository _repository;
    private readonly IAudioManager _audio;
    /// <summary>
    /// Null when the constructing thread has no dispatcher. Every use goes through ?., so playback
    /// still works, only without progress ticks.
    /// </summary>
    private readonly IDispatcherTimer? _clock;
    private HymnEntity? _hymn;
    private IAudioPlayer? _player;
    /// <summary>
    /// Non-null exactly while reading aloud runs; it drives IsSpeaking and makes ReadAloudCommand
    /// act as a toggle.
    /// </summary>
    private CancellationTokenSource? _speech;
    /// <summary>
    /// _seeking holds progress updates while the slider is dragged, so ticks do not move it under
    /// the user's finger.
    /// </summary>
    private bool _seeking, _repeatTune;
    /// <summary>
    /// Volume starts at full (1). Like RepeatTune, it is copied onto each newly created player.
    /// </summary>
    private double _playbackProgress, _volume = 1;
    private string _audioNotice = "", _audioTitle = "", _audioSubtitle = "";
    private IReadOnlyList<string> _stanzas = [];

    public HymnDetailViewModel(IHymnRepository repository, IAudioManager audio)
    {
        _repository = repository;
        _audio = audio;
        _clock = Dispatcher.GetForCurrentThread()?.CreateTimer();
        if (_clock is not null)
        {
            _clock.Interval = TimeSpan.FromMilliseconds(250);
            _clock.Tick += (_, _) => UpdatePlayback();
        }
        TogglePlayCommand = new Command(TogglePlay);
        StopCommand = new Command(Stop);
        ReadAloudCommand = new Command(async () => await ReadAloudAsync());
        AttachAudioCommand = new Command(async () => await AttachAudioAsync());
    }

    public int LoadedHymnId => _hymn?.Id ?? 0;
    public string HymnTitle => _hymn?.Title ?? "";
    public string HymnAlternateTitle => _hymn?.AlternateTitle ?? "";
    public string LyricsText => _hymn?.Lyrics ?? "";
    public string CollectionText => _hymn?.CollectionDisplay ?? "";
    /// <summary>
    /// Blank authors show as "unknown". The _hymn.LyricsBy branch runs only when LyricsBy is not
    /// blank, which means _hymn is non-null there.
    /// </summary>
    public string LyricsByText => "Words: " + (string.IsNullOrWhiteSpace(_hymn?.LyricsBy) ? "unknown" : _hymn.LyricsBy);
    /// <summary>
    /// With no hymn loaded this gives "Rights: " followed by nothing.
    /// </summary>
    public string CopyrightText => _hymn?.CopyrightStatus == CopyrightStatuses.PublicDomain ? "Public domain" : "Rights: " + _hymn?.CopyrightStatus;
    public string ReadingSummary => _hymn is null ? "" : $"{_hymn.NumberDisplay} · {CollectionText} · {LyricsByText}";
    public string ScriptureText => string.IsNullOrWhiteSpace(_hymn?.ScriptureReference) ? "" : "Scripture: " + _hymn.ScriptureReference;
    public string IsolationNotice => _hymn is not null && HymnIsolation.IsIsolated(_hymn)
        ? "This version is held for Admin review and stays on this device until it is approved." : "";
    public IReadOnlyList<string> Stanzas { get => _stanzas; private set => Set(ref _stanzas, value); }

    public string AudioTitle { get => _audioTitle; private set => Set(ref _audioTitle, value); }
    public string AudioSubtitle { get => _audioSubtitle; private set => Set(ref _audioSubtitle, value); }
    public string AudioNotice { get => _audioNotice; private set => Set(ref _audioNotice, value); }
    /// <summary>
    /// These flags depend only on whether a player exists. They change when LoadPianoAsync runs and
    /// are announced by the OnPropertyChanged(string.Empty) calls that follow it.
    /// </summary>
    public bool HasPianoTune => _player is not null;
    public bool CanPlayPiano => HasPianoTune;
    public bool CanSeek => HasPianoTune;
    public bool IsPlaying => _player?.IsPlaying == true;
    public string PlayPauseIcon => IsPlaying ? "audio_pause.png" : "audio_play.png";
    public string PlayPauseText => IsPlaying ? "Pause piano" : "Play piano";
    public bool IsSpeaking => _speech is not null;
    public string SpeechIcon => IsSpeaking ? "audio_speech_stop.png" : "audio_speech.png";
    public string SpeechButtonText => IsSpeaking ? "Stop reading aloud" : "Read aloud";
    /// <summary>
    /// Shows position over length, e.g. "1:05 / 3:20"; empty when there is no player.
    /// </summary>
    public string AudioTime => _player is null ? "" : $"{Clock(_player.CurrentPosition)} / {Clock(_player.Duration)}";

    public double PlaybackProgress { get => _playbackProgress; set => Set(ref _playbackProgress, value); }

    public double Volume
    {
        get => _volume;
        set
        {
            // Set returns true only on a real change. The value then goes straight to the current
            // player, and LoadPianoAsync copies it onto later players.
            if (Set(ref _volume, value) && _player is not null)
                _player.Volume = value;
        }
    }

    public bool RepeatTune
    {
        get => _repeatTune;
        set
        {
            if (Set(ref _repeatTune, value) && _player is not null)
                _player.Loop = value;
        }
    }

    public ICommand TogglePlayCommand { get; }
    public ICommand StopCommand { get; }
    public ICommand ReadAloudCommand { get; }
    public ICommand AttachAudioCommand { get; }

    public async Task LoadAsync(int id)
    {
        // Stops the previous hymn's piano and speech first, so nothing keeps sounding after the
        // switch.
        Stop();
        _hymn = await _repository.GetByIdAsync(id);
        Stanzas = _hymn is null ? [] : HymnLocations.Stanzas(_hymn.Lyrics);
        await LoadPianoAsync();
        // An empty name raises a change for every property, refreshing all the derived texts at
        // once.
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Sends the loaded hymn along with the suggestion, so call this only after LoadAsync has found
    /// a hymn.
    /// </summary>
    public Task SuggestAsync(string kind, int? stanza, int? line, string comment) =>
        MemberAccess.Client.SubmitSuggestionAsync(_hymn!, kind, stanza, line, comment);

    /// <summary>
    /// Pair with SeekTo, which clears the flag; until then progress does not follow the player.
    /// </summary>
    public void BeginSeek() => _seeking = true;

    /// <summary>Seeks to a share (0 to 1) of the accompaniment.</summary>
    public void SeekTo(double progress)
    {
        _seeking = false;
        // A progress of 0.5 on a 180-second clip seeks to 90 seconds. With no player only the
        // refresh happens.
        _player?.Seek(progress * _player.Duration);
        UpdatePlayback();
    }

    /// <summary>Stops the piano and reading aloud.</summary>
    public void Stop()
    {
        // Cancelling the speech source ends SpeakAsync, and ReadAloudAsync's finally block then
        // clears _speech.
        _player?.Stop();
        _speech?.Cancel();
        UpdatePlayback();
    }

    private async Task LoadPianoAsync()
    {
        // The old player is disposed before a new one is chosen, so at most one player exists at a
        // time.
        _player?.Dispose();
        _player = null;
        var tune = _hymn is null ? null : HymnTuneCatalog.Find(_hymn);
        // The hymn's own recording wins when its path is set and the file still exists. Otherwise
        // the tune found for the hymn is used, if its clip is packaged with the app.
        var own = _hymn?.PianoTunePath is { Length: > 0 } path && File.Exists(path) ? path : null;
        Stream? stream = own is not null ? File.OpenRead(own)
            : tune is not null && await FileSystem.AppPackageFileExistsAsync(tune.File) ? await FileSystem.OpenAppPackageFileAsync(tune.File)
            : null;
        (AudioTitle, AudioSubtitle) = own is not null ? ("Your recording", Path.GetFileName(own))
            : tune is not null ? (tune.Name, "Piano accompaniment · Open Hymnal")
            : ("No accompaniment", "Attach your own recording from listening options");
        if (stream is null)
            return;
        await using (stream)
        {
            // The stream is copied into memory and closed when the using block ends, so the player
            // reads from the buffer and the file is not held open; Position is reset so playback
            // starts from the beginning.
            var buffer = new MemoryStream();
            await stream.CopyToAsync(buffer);
            buffer.Position = 0;
            _player = _audio.CreatePlayer(buffer);
        }
        _player.Volume = Volume;
        _player.Loop = RepeatTune;
        // The handler posts to the main thread because UpdatePlayback raises changes on bound
        // properties.
        _player.PlaybackEnded += (_, _) => MainThread.BeginInvokeOnMainThread(UpdatePlayback);
        // The notice appears only for packaged clips, not for the hymn's own recording.
        AudioNotice = own is null ? "Piano clips play one verse; Repeat continues the accompaniment." : "";
    }

    private void TogglePlay()
    {
        if (_player is null)
            return;
        // The clock runs only while playing; UpdatePlayback also stops it once playback is no
        // longer running.
        if (_player.IsPlaying)
        {
            _player.Pause();
            _clock?.Stop();
        }
        else
        {
            _player.Play();
            _clock?.Start();
        }
        UpdatePlayback();
    }

    private void UpdatePlayback()
    {
        // Progress is the share already played, e.g. 45 s of 180 s gives 0.25. A zero duration
        // gives 0 instead of a division by zero.
        if (_player is not null && !_seeking)
            PlaybackProgress = _player.Duration > 0 ? _player.CurrentPosition / _player.Duration : 0;
        if (!IsPlaying)
            _clock?.Stop();
        OnPropertyChanged(nameof(AudioTime));
        OnPropertyChanged(nameof(IsPlaying));
        OnPropertyChanged(nameof(PlayPauseIcon));
        OnPropertyChanged(nameof(PlayPauseText));
    }

    /// <summary>Reads the title and lyrics aloud; the same command stops the reading.</summary>
    private async Task ReadAloudAsync()
    {
        // A second press while reading cancels the first call. That call's finally block resets
        // the state, so this one just returns.
        if (_speech is not null)
        {
            _speech.Cancel();
            return;
        }
        if (_hymn is null)
            return;
        // _speech is set before the await so IsSpeaking is true during reading. The using block
        // disposes the source after finally has cleared the field.
        using var speech = _speech = new CancellationTokenSource();
        OnSpeechChanged();
        try
        {
            await TextToSpeech.Default.SpeakAsync($"{_hymn.Title}.\n{_hymn.Lyrics}", cancelToken: speech.Token);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // Failures other than cancellation are shown through AudioNotice instead of being
            // thrown.
            AudioNotice = "Read aloud is not available on this device: " + exception.Message;
        }
        finally
        {
            _speech = null;
            OnSpeechChanged();
        }
    }

    private void OnSpeechChanged()
    {
        OnPropertyChanged(nameof(IsSpeaking));
        OnPropertyChanged(nameof(SpeechIcon));
        OnPropertyChanged(nameof(SpeechButtonText));
    }

    /// <summary>Copies a picked recording under the app data folder and keeps it on the hymn.</summary>
    private async Task AttachAudioAsync()
    {
        // Returns without changes when no hymn is loaded or the picker is dismissed.
        if (_hymn is null || await FilePicker.Default.PickAsync(new PickOptions { PickerTitle = "Choose a recording (WAV or MP3)" }) is not { } picked)
            return;
        Stop();
        // The new path is stored in the repository before the player is rebuilt, so the recording
        // stays attached on later loads.
        _hymn.PianoTunePath = await HymnFormViewModel.CopyRecordingAsync(picked);
        await _repository.UpdateAsync(_hymn);
        await LoadPianoAsync();
        AudioNotice = "Your recording is attached to this hymn.";
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Negative values clamp to 0; 65.4 seconds shows as "1:05".
    /// </summary>
    private static string Clock(double seconds) => TimeSpan.FromSeconds(Math.Max(0, seconds)).ToString(@"m\:ss");
}
