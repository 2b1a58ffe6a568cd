/*
 * Names of the properties, actions and configuration items the adapters publish; the strings are
 * the keys the host and the owner's dictionaries see. POLLING and TESTING are configuration keys:
 * startPolling reads POLLING, falling back to POLLING_DEFAULT seconds.
 */
namespace SOLNOTEC.SDK;

/// <summary>Names of the properties and actions the adapters publish.</summary>
public static class CPLLCID
{
    public const string AVAILABLE = "isAvailable";
    public const string LICENSED = "isLicensed";
    public const string ON = "on";
    public const string OFF = "off";
    public const string SPEED = "speed";
    public const string AVAILABLE_SPEEDS = "availableSpeeds";
    public const string REVERSE = "reverse";
    public const string DEFAULT = "default";
    public const string PRESET = "preset";
    public const string AVAILABLE_PRESETS = "availablePresets";
    public const string POLLING = "pollingInterval";
    public const long POLLING_DEFAULT = 60;
    /// <summary>
    /// endExtension reads this key after each apply and copies it into Settings.isTesting, which
    /// turns console output on or off.
    /// </summary>
    public const string TESTING = "isTesting";
}

/// <summary>Names of action parameters.</summary>
public static class SOLNOTECTag
{
    public const string SPEED = "speed";
    public const string PRESET = "preset";
}
