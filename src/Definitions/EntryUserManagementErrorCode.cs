/*
 * Result codes for entry user management; None is value zero, so a default or unset code reads as
 * no error.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "entryUserManagement:ErrorCode")]
public enum EntryUserManagementErrorCode
{
    None,
    TimedOut,
    InvalidPin,
    DuplicatePin,
    MaxUserLimitReached,
    UserNotFound,
    Other,
}
