/*
 * Directions a shade can travel, vertical first, then horizontal and split-to-center movement.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "shade:MovementDirection")]
public enum ShadeMovementDirection
{
    Downwards,
    Upwards,
    LeftToRight,
    RightToLeft,
    LeftRightToCenter,
}
