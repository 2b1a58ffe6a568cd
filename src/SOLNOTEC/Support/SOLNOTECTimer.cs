namespace SOLNOTEC.Support;

/// <summary>Calls back once, or repeatedly, after a time in milliseconds or seconds, until disposed.</summary>
public sealed class SOLNOTECTimer : IDisposable
{
    public delegate void onElapsed();

    private readonly Timer timer;

    public SOLNOTECTimer(onElapsed callback, long time, bool repeat, bool milliseconds)
    {
        var due = TimeSpan.FromMilliseconds(milliseconds ? time : time * 1000);
        timer = new Timer(_ => callback(), null, due, repeat ? due : Timeout.InfiniteTimeSpan);
    }

    public void Dispose() => timer.Dispose();
}
