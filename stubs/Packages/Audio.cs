// Stand-in for Plugin.Maui.Audio, which is not served here: a player that keeps time as a device
// would over the stream it is given. It reads the length of WAV data; other formats play as empty.
using System.Diagnostics;

namespace Plugin.Maui.Audio;

public interface IAudioManager
{
    IAudioPlayer CreatePlayer(Stream audioStream);
}

public interface IAudioPlayer : IDisposable
{
    event EventHandler? PlaybackEnded;
    double Duration { get; }
    double CurrentPosition { get; }
    double Volume { get; set; }
    bool IsPlaying { get; }
    bool Loop { get; set; }
    bool CanSeek { get; }
    void Play();
    void Pause();
    void Stop();
    void Seek(double position);
}

public sealed class AudioManager : IAudioManager
{
    public static IAudioManager Current { get; } = new AudioManager();

    public IAudioPlayer CreatePlayer(Stream audioStream) => new AudioPlayer(audioStream);
}

internal sealed class AudioPlayer : IAudioPlayer
{
    private readonly Stopwatch _clock = new();
    private readonly Timer _end;
    private readonly object _gate = new();
    private double _offset;
    private double _volume = 1;

    public AudioPlayer(Stream stream)
    {
        using var reader = new BinaryReader(stream);
        Duration = WavSeconds(reader);
        _end = new Timer(_ => OnEnd());
    }

    public event EventHandler? PlaybackEnded;

    public double Duration { get; }
    public double CurrentPosition { get { lock (_gate) return Math.Min(Duration, _offset + _clock.Elapsed.TotalSeconds); } }
    public double Volume { get => _volume; set => _volume = Math.Clamp(value, 0, 1); }
    public bool IsPlaying => _clock.IsRunning;
    public bool Loop { get; set; }
    public bool CanSeek => true;

    public void Play()
    {
        lock (_gate)
        {
            if (_offset >= Duration)
                _offset = 0;
            _clock.Start();
            ScheduleEnd();
        }
    }

    public void Pause()
    {
        lock (_gate)
        {
            _offset = CurrentPosition;
            _clock.Reset();
            _end.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }

    public void Stop()
    {
        Pause();
        lock (_gate) _offset = 0;
    }

    public void Seek(double position)
    {
        lock (_gate)
        {
            _offset = Math.Clamp(position, 0, Duration);
            if (_clock.IsRunning)
                _clock.Restart();
            ScheduleEnd();
        }
    }

    public void Dispose() => _end.Dispose();

    private void ScheduleEnd()
    {
        if (_clock.IsRunning)
            _end.Change(TimeSpan.FromSeconds(Math.Max(0, Duration - CurrentPosition)), Timeout.InfiniteTimeSpan);
    }

    private void OnEnd()
    {
        lock (_gate)
        {
            if (!_clock.IsRunning)
                return;
            _offset = 0;
            if (Loop)
            {
                _clock.Restart();
                ScheduleEnd();
                return;
            }
            _clock.Reset();
        }
        PlaybackEnded?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Seconds of sound in a RIFF WAVE stream: the data chunk's size over the byte rate.</summary>
    private static double WavSeconds(BinaryReader reader)
    {
        try
        {
            if (new string(reader.ReadChars(4)) != "RIFF")
                return 0;
            reader.ReadBytes(8);
            var byteRate = 0;
            while (true)
            {
                var chunk = new string(reader.ReadChars(4));
                var size = reader.ReadInt32();
                if (chunk == "data")
                    return byteRate > 0 ? (double)size / byteRate : 0;
                var body = reader.ReadBytes(size + size % 2);
                if (chunk == "fmt ")
                    byteRate = BitConverter.ToInt32(body, 8);
            }
        }
        catch (EndOfStreamException)
        {
            return 0;
        }
    }
}
