/*
 * Holds a snow-melt system's mode, temperatures and melt group, and sends start, stop and group
 * commands through onCommand.
 */
namespace SOLNOTEC.BaseClass;

/// <summary>What a snow-melt system is doing.</summary>
public enum SOLNOTECSnowMeltMode
{
    /// <summary>
    /// off is 0, so a new device reports off until the driver writes a mode.
    /// </summary>
    off,
    idle,
    melting,
}

/// <summary>A snow-melt system: its mode, slab and outdoor temperatures and melt group.</summary>
public class SOLNOTECSnowMeltDevice : SOLNOTECBaseDevice
{
    public SOLNOTECSnowMeltMode mode { get; set; }
    public bool isMelting { get; set; }
    public bool isEnabled { get; set; }
    public bool hasStartStop { get; set; }
    public bool useFahrenheit { get; set; }
    public bool hasSlabTemp { get; set; }
    public double slabTemp { get; set; }
    public bool hasOutdoorTemp { get; set; }
    public double outdoorTemp { get; set; }
    public bool hasMeltGroup { get; set; }
    /// <summary>
    /// Starts as 0..0, step 1, value 0; setMeltGroup takes an int, while this range holds doubles.
    /// </summary>
    public SOLNOTECRange meltGroup { get; set; } = new SOLNOTECRange();

    /// <summary>
    /// Sends no arguments; mode and isMelting change only when the driver writes them.
    /// </summary>
    public void setStart() => send(nameof(setStart));
    public void setStop() => send(nameof(setStop));
    public void setMeltGroup(int group) => send(nameof(setMeltGroup), group);
}
