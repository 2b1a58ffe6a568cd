namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>A move to a level over a duration (ms), from a start level.</summary>
[EntityDataType(Id = "level:Transition")]
public sealed record LevelTransition(double Level, long Duration, double? StartLevel);
