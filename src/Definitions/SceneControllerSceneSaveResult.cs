namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>The result of saving a scene or preset: its name, or an error with a message.</summary>
[EntityDataType(Id = "sceneController:SceneSaveResult")]
public sealed record SceneControllerSceneSaveResult(string Name, SceneControllerSaveError? Error, string Message);
