namespace SOLNOTEC.SDK.Device;

/// <summary>Device Driver Enums For Sensor</summary>
public enum SOLNOTECSensorKind
{
    /// <summary>
    /// ToString yields these lower-case names, and contactClosure is the zero default.
    /// </summary>
    contactClosure,
    occupancy,
    water,
    proximity,
}
