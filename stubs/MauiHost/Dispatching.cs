// Stand-in for the MAUI platform host's dispatcher: one dispatcher for every thread, running work at once.
using Microsoft.Maui.Dispatching;

namespace MauiHost;

sealed class StandInDispatcher : IDispatcher, IDispatcherProvider
{
    public static readonly StandInDispatcher Instance = new();

    public IDispatcher? GetForCurrentThread() => this;
    public bool IsDispatchRequired => false;
    public IDispatcherTimer CreateTimer() => new StandInTimer();

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => action(), TaskScheduler.Default);
        return true;
    }
}

// Ticks on a thread-pool thread.
sealed class StandInTimer : IDispatcherTimer
{
    readonly Timer timer;
    TimeSpan interval;

    public StandInTimer() => timer = new Timer(_ => OnTick());

    public event EventHandler? Tick;
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning { get; private set; }

    public TimeSpan Interval
    {
        get => interval;
        set
        {
            interval = value;
            if (IsRunning)
                Start();
        }
    }

    public void Start()
    {
        IsRunning = true;
        var period = interval > TimeSpan.Zero ? interval : TimeSpan.FromMilliseconds(1);
        timer.Change(interval, IsRepeating ? period : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        IsRunning = false;
        timer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    void OnTick()
    {
        if (!IsRunning)
            return;
        IsRunning = IsRepeating;
        Tick?.Invoke(this, EventArgs.Empty);
    }
}
