/*
 * Defines four power states, two steady and two in transition, as the devicePower:State entity
 * data type.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "devicePower:State")]
public enum DevicePowerState
{
    Off,
    PoweringOn,
    On,
    PoweringOff,
}
