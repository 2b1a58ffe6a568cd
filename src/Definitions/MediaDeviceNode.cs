namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>An AV node and the content it carries.</summary>
[EntityDataType(Id = "mediaDevice:Node")]
public sealed record MediaDeviceNode(string Name, ICollection<MediaDeviceContentAttribute> ContentAttributes);
