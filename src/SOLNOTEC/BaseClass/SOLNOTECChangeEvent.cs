namespace SOLNOTEC.BaseClass;

using SOLNOTEC.SDK;

/// <summary>
/// A pair of events for a value that turns on and off: it registers both, and triggers the
/// on-event or the off-event when the value it is fed changes from a known value.
/// </summary>
public class SOLNOTECChangeEvent
{
    private readonly SOLNOTECEvent onEvent;
    private readonly SOLNOTECEvent offEvent;
    private bool? last;

    public SOLNOTECChangeEvent(ICPLLCOwner owner, string onName, string onLabel, string offName, string offLabel)
    {
        owner.Events[onName] = onEvent = new SOLNOTECEvent(owner, onName, onLabel, true);
        owner.Events[offName] = offEvent = new SOLNOTECEvent(owner, offName, offLabel, true);
    }

    public Action<string> onConsole;
    public Action<string, Exception> onException;

    public void Update(bool value)
    {
        try
        {
            var previous = last;
            last = value;
            if (previous == null || previous == value) { return; }
            onConsole?.Invoke($"[{(value ? onEvent.Name : offEvent.Name)}] Triggered by a change to {value}.");
            (value ? onEvent : offEvent).Trigger();
        }
        catch (Exception e)
        {
            onException?.Invoke($"[{onEvent.Name}] Exception triggering the change event.", e);
        }
    }
}
