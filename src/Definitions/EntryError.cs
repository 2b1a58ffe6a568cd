/*
 * Error reasons for an entry; Jammed is value zero, so it is the enum's default rather than
 * Unknown.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "entry:Error")]
public enum EntryError
{
    Jammed,
    ObjectInPath,
    ManuallyStopped,
    Unknown,
}
