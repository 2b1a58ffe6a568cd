namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "lightTunable:TuningMode")]
public enum LightTunableTuningMode
{
    /// <summary>
    /// Color is zero, so an unset tuning mode reads as Color.
    /// </summary>
    Color,
    White,
}
