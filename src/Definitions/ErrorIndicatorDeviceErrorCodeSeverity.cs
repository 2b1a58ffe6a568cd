/*
 * Severity levels for device error codes; Unknown is zero, so an unset severity reads as Unknown.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "errorIndicator:DeviceErrorCodeSeverity")]
public enum ErrorIndicatorDeviceErrorCodeSeverity
{
    Unknown,
    Error,
    Warning,
    Info,
}
