/*
 * Lock and unlock events, with the source of each action kept as a separate member.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "lock:EventType")]
public enum LockEventType
{
    /// <summary>
    /// Lock events take values 0 through 5.
    /// </summary>
    Locked,
    LockedManually,
    LockedFromKeypad,
    LockedRemotely,
    LockedBySchedule,
    LockedByAutoRelock,
    /// <summary>
    /// Unlock events take values 6 through 10, so inserting a lock member above shifts them.
    /// </summary>
    Unlocked,
    UnlockedManually,
    UnlockedFromKeypad,
    UnlockedRemotely,
    UnlockedBySchedule,
}
