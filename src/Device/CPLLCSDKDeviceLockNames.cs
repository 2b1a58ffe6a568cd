/*
 * Holds the fixed strings of the lock's host-facing surface: property names (P), action names (A),
 * action parameter names (D) and event names (E). Callers use these constants as keys into the
 * owner's Actions dictionary, as the example does with A.lockState. Renaming a value changes what
 * the host sees and breaks lookups that use the old string.
 */
namespace SOLNOTEC.SDK.Device;

/// <summary>Property names of the lock.</summary>
public static class P
{
    /// <summary>
    /// Property names; LockState holds the lock's state, while the action that changes it is named
    /// by A.
    /// </summary>
    public const string Manipulation = "Manipulation";
    public const string Availability = "Availability";
    public const string LockState = "LockState";
    public const string LockEvent = "LockEvent";
    public const string LockEventSubscription = "LockEventSubscription";
    public const string AutoLockEnabled = "AutoLockEnabled";
    public const string AutoLockDelay = "AutoLockDelay";
    public const string AutoLockDelayDescription = "AutoLockDelayDescription";
    public const string PrivacyModeEnabled = "PrivacyModeEnabled";
    public const string WrongPinCodeLimitEnabled = "WrongPinCodeLimitEnabled";
    public const string WrongPinCodeLimit = "WrongPinCodeLimit";
    public const string WrongPinCodeLimitDescription = "WrongPinCodeLimitDescription";
    public const string BeepVolume = "BeepVolume";
    public const string BeepVolumeDescription = "BeepVolumeDescription";
}

/// <summary>Action names of the lock.</summary>
public static class A
{
    /// <summary>
    /// The lock action is published as "Lock", not as the property name "LockState", so look it up
    /// with this constant.
    /// </summary>
    public const string lockState = "Lock";
    public const string unlockState = "Unlock";
    public const string AutoLockEnabled = "SetAutoLockEnabled";
    public const string AutoLockDelay = "SetAutoLockDelay";
    public const string PrivacyModeEnabled = "SetPrivacyModeEnabled";
    public const string WrongPinCodeLimit = "SetWrongPinCodeLimit";
    public const string BeepVolume = "SetBeepVolume";
}

/// <summary>Action parameter names of the lock.</summary>
public static class D
{
    /// <summary>
    /// Same string as CPLLCID.ON, but used here only as an action parameter name.
    /// </summary>
    public const string on = "on";
    public const string delay = "delay";
    public const string attempts = "attempts";
    public const string volume = "volume";
}

/// <summary>Event names of the lock.</summary>
public static class E
{
    /// <summary>
    /// Event names raised to the host, separate from the property and action names above.
    /// </summary>
    public const string doorbell = "Doorbell";
    public const string forcedJammedUnlock = "ForcedJammedUnlock";
}
