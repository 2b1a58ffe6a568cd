/*
 * Holds a fan's capabilities and state, and sends on, off, speed, direction and preset commands
 * through onCommand.
 */
namespace SOLNOTEC.BaseClass;

/// <summary>A fan with optional speed steps, direction and presets.</summary>
public class SOLNOTECFanDevice : SOLNOTECBaseDevice
{
    public bool hasSetSpeed { get; set; }
    public bool hasDirection { get; set; }
    public bool hasPresets { get; set; }
    /// <summary>
    /// Starts as 0..0, step 1, value 0, until the driver writes limits.
    /// </summary>
    public SOLNOTECRange speed { get; set; } = new SOLNOTECRange();
    public bool isReverse { get; set; }
    public List<string> presets { get; set; } = new List<string>();
    public string preset { get; set; }

    public void setOn() => send(nameof(setOn));
    public void setOff() => send(nameof(setOff));
    /// <summary>
    /// Sent as a long, while speed holds doubles, so the caller chooses the rounding.
    /// </summary>
    public void setFanSpeed(long value) => send(nameof(setFanSpeed), value);
    public void setFanDirection(bool reverse) => send(nameof(setFanDirection), reverse);
    /// <summary>
    /// The name is sent as given and is not checked against presets.
    /// </summary>
    public void setFanPreset(string preset) => send(nameof(setFanPreset), preset);
}
