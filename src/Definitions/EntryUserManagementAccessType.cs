/*
 * Access schedule kinds for entry users, from Always (value zero, the default) to Temporary
 * (three).
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "entryUserManagement:AccessType")]
public enum EntryUserManagementAccessType
{
    Always,
    Weekly,
    WeeklyWithDuration,
    Temporary,
}
