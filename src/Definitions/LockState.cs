/*
 * Lock states, steady and moving, with Jammed last at value 4.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "lock:State")]
public enum LockState
{
    Locked,
    Unlocked,
    Locking,
    Unlocking,
    Jammed,
}
