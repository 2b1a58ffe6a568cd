namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>A lock event as the host receives it.</summary>
[EntityDataType(Id = "lock:Event")]
public sealed record LockEvent(LockEventType EventType);
