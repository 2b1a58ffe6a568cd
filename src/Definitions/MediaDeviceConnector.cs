namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>A connector of an AV node.</summary>
[EntityDataType(Id = "mediaDevice:Connector")]
public sealed record MediaDeviceConnector(string Name, string NodeId, string Label, string SignalGroup, string PairedConnectorId, MediaDeviceConnectorType Type, string CustomType, ICollection<string> Protocols);
