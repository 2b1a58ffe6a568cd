/*
 * Steady and moving entry states; members number from zero in order, so Closed is the default.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "entry:State")]
public enum EntryState
{
    Closed,
    Open,
    PartiallyOpen,
    Opening,
    Closing,
    Moving,
}
