/*
 * Holds a lock's capability flags, state, ranges and users. Each set method raises onCommand with
 * its name and arguments. Reported state such as isOn, isMoving and isJammed changes only when the
 * driver writes it back.
 */
namespace SOLNOTEC.BaseClass;

/// <summary>A lock; isOn means locked.</summary>
public class SOLNOTECLockDevice : SOLNOTECBaseDevice
{
    /// <summary>
    /// A plain settable flag written by the driver, not derived from another field.
    /// </summary>
    public bool isMoving { get; set; }
    public bool isJammed { get; set; }
    public bool hasTracking { get; set; }
    public bool hasAutoLock { get; set; }
    public bool hasPrivacyMode { get; set; }
    public bool hasPinCodes { get; set; }
    public bool hasVolume { get; set; }
    public bool hasDoorbell { get; set; }
    public bool hasOverride { get; set; }
    public bool autoLockEnabled { get; set; }
    public bool privacyModeEnabled { get; set; }
    /// <summary>Seconds.</summary>
    public SOLNOTECRange autoLockDelay { get; set; } = new SOLNOTECRange();
    /// <summary>
    /// Each range starts as 0..0, step 1, value 0, until the driver writes limits.
    /// </summary>
    public SOLNOTECRange wrongPinCodeLimit { get; set; } = new SOLNOTECRange();
    public SOLNOTECRange volume { get; set; } = new SOLNOTECRange();
    public List<SOLNOTECLockUser> users { get; set; } = new List<SOLNOTECLockUser>();

    /// <summary>
    /// Sends no arguments and does not change isOn itself.
    /// </summary>
    public void setLock() => send(nameof(setLock));
    public void setUnlock() => send(nameof(setUnlock));
    public void setAutoLock(bool on) => send(nameof(setAutoLock), on);
    /// <summary>
    /// Whole seconds, matching autoLockDelay's unit.
    /// </summary>
    public void setAutoLockDelay(long seconds) => send(nameof(setAutoLockDelay), seconds);
    public void setPrivacyMode(bool on) => send(nameof(setPrivacyMode), on);
    public void setWrongPinCodeLimit(long attempts) => send(nameof(setWrongPinCodeLimit), attempts);
    public void setVolume(long volume) => send(nameof(setVolume), volume);
}

/// <summary>A user of a lock; each has an event of its own.</summary>
public class SOLNOTECLockUser
{
    /// <summary>
    /// Both start null, since nothing here assigns them.
    /// </summary>
    public string id { get; set; }
    public string name { get; set; }
}
