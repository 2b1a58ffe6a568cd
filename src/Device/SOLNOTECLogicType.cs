namespace SOLNOTEC.SDK.Device;

/// <summary>Device Driver Enums For Logic Device</summary>
public enum SOLNOTECLogicType
{
    /// <summary>
    /// And is zero, so a default logic type reads as And.
    /// </summary>
    And,
    Or,
    Xor,
}
