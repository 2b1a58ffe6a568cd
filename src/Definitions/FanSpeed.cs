/*
 * Fan speeds in rising order, so Off is 0 and High is 5 and comparisons follow speed.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "fan:Speed")]
public enum FanSpeed
{
    Off,
    Low,
    MediumLow,
    Medium,
    MediumHigh,
    High,
}
