/*
 * Reasons a scene save can fail; Unknown is value zero and so is the default.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "sceneController:SaveError")]
public enum SceneControllerSaveError
{
    Unknown,
    Other,
    Conflict,
    Denied,
    Full,
    Invalid,
}
