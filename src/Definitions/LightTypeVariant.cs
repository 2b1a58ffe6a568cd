namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "lightType:Variant")]
public enum LightTypeVariant
{
    /// <summary>
    /// Load is zero and the default; Fixture is one.
    /// </summary>
    Load,
    Fixture,
}
