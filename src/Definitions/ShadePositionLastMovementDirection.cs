/*
 * Last direction a shade moved; Unknown is zero, covering the case of no recorded movement.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "shadePosition:LastMovementDirection")]
public enum ShadePositionLastMovementDirection
{
    Unknown,
    Open,
    Close,
}
