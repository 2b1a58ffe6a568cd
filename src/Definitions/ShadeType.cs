namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "shade:Type")]
public enum ShadeType
{
    /// <summary>
    /// Shade is zero, so an unset type defaults to Shade.
    /// </summary>
    Shade,
    Drape,
    Motor,
    Other,
}
