namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "shade:MovementState")]
public enum ShadeMovementState
{
    /// <summary>
    /// Idle is zero, so an unset movement state reads as Idle.
    /// </summary>
    Idle,
    Opening,
    Closing,
}
