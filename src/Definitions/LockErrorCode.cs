namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "lock:ErrorCode")]
public enum LockErrorCode
{
    /// <summary>
    /// None is zero, so a default error code means no error.
    /// </summary>
    None,
    TimedOut,
    Other,
}
