namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>How a held command runs.</summary>
[EntityDataType(Id = "command:Function")]
public enum CommandFunction
{
    Start,
    Stop,
    Pulse,
}
