/*
 * Holds a lock flag and one relock timer, both guarded by a single sync object. Configuration
 * supplies the PIN and the minutes, and retrieveAttributes then locks whenever a PIN is set. The
 * unlock action compares the entry with the PIN and, on a match, unlocks and starts the timer,
 * whose expiry calls setLocked(true). Each later call to setLocked, from timerExtend or a repeated
 * unlock, replaces the timer. The Locked property and the onPinLocked/onPinUnLocked callbacks are
 * raised only when the flag actually changes.
 */
namespace SOLNOTEC.SDK.Extension;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.Support;

/// <summary>
/// A PIN that guards the screen. The PIN and the minutes it stays unlocked are configuration
/// items; the right PIN unlocks it, and it locks again when the timer runs out or on its lock
/// action. timerExtend restarts the timer while unlocked.
/// </summary>
public class CPLLCSDKExtensionUIPinCode : CPLLCSDKExtensionUIBase
{
    private readonly SOLNOTECBaseDevice device;
    private readonly object sync = new object();
    private string pin = string.Empty;
    private long minutes = 5;
    private SOLNOTECTimer timer;

    public CPLLCSDKExtensionUIPinCode(ICPLLCOwner owner, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int id) : base(owner, settings, settings?.coverType, id)
    {
        Prefix = "pinCode";
        this.device = device;
    }

    public Action onPinLocked { get; set; }
    public Action onPinUnLocked { get; set; }

    public bool hasPinCode => pin.Length > 0;
    public bool isLocked { get; private set; }

    public string ioPin => Id + "Pin";
    public string ioMinutes => Id + "Minutes";
    protected string prLocked => Id + "Locked";
    protected string caUnlock => Id + "Unlock";
    protected string caLock => Id + "Lock";

    public override void establishAttributes()
    {
        getOwner().Configuration.addString(ioPin, "PIN", "PIN that guards the screen of " + device?.Name + "; empty for none", pin, false, false);
        getOwner().Configuration.addNumber(ioMinutes, "PIN minutes", "Minutes the screen stays unlocked", minutes, 1, 60, false, false);
    }

    public override void retrieveAttributes()
    {
        pin = getOwner().Configuration.getString(ioPin)?.Trim() ?? string.Empty;
        // A stored value below 1 becomes 1, so the timer length is at least 1 × 60.
        minutes = Math.Max(1, getOwner().Configuration.getLong(ioMinutes));
        // With a PIN the screen starts locked; with none it is unlocked and no timer runs.
        setLocked(hasPinCode);
        updateUI();
    }

    public override void establishProperties()
    {
        base.establishProperties();
        addProperty<bool>(prLocked);
    }

    public override void establishActions()
    {
        addSequenceAction<string>(caUnlock, null, "pin", unlock);
        addSequenceAction(caLock, null, () => { if (hasPinCode) { setLocked(true); } });
    }

    public override void initializeUI()
    {
        base.initializeUI();
        setProperty(prLocked, isLocked);
    }

    public override void updateUI(bool visible = true, bool enabled = true)
    {
        // The control is hidden whenever no PIN is set, whatever visible the caller passes.
        base.updateUI(visible && hasPinCode, enabled);
        setProperty(prLocked, isLocked);
    }

    private void unlock(string entered)
    {
        onConsole?.Invoke($"{Id} unlock requested, active={isActive}, locked={isLocked}.");
        // The entry is trimmed and compared exactly, case included, with the trimmed stored PIN.
        // An inactive element, an empty PIN and a wrong entry all leave the state as it is and
        // raise nothing.
        if (!isActive || !hasPinCode || entered?.Trim() != pin) { return; }
        setLocked(false);
    }

    /// <summary>Locking stops the timer, unlocking starts it; each change is published and reported.</summary>
    private void setLocked(bool locked)
    {
        lock (sync)
        {
            timer?.Dispose();
            // The old timer is disposed first, and a new one is made only for an unlocked state
            // with a PIN, from minutes × 60 (e.g. 5 → 300). This runs before the unchanged-state
            // check, which is how timerExtend restarts the timer without a new report.
            timer = locked || !hasPinCode ? null : new SOLNOTECTimer(() => setLocked(true), minutes * 60, false, false);
            if (isLocked == locked) { return; }
            isLocked = locked;
        }
        // Publishing and callbacks run after the lock is released.
        setProperty(prLocked, locked);
        (locked ? onPinLocked : onPinUnLocked)?.Invoke();
    }

    /// <summary>Restarts the timer while unlocked, so activity keeps the screen open.</summary>
    public void timerExtend()
    {
        onConsole?.Invoke($"{Id} timer extended, locked={isLocked}.");
        if (hasPinCode && !isLocked) { setLocked(false); }
    }

    /// <summary>
    /// Without a PIN no control is emitted at all.
    /// </summary>
    public override string createUI(int indent = 12) => hasPinCode ? uiControl(indent, "pinCode", ("locked", prLocked), ("unlock", caUnlock), ("lock", caLock)) : string.Empty;

    public override void Dispose()
    {
        lock (sync) { timer?.Dispose(); }
    }
}
