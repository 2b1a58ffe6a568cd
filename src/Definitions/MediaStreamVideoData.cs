namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>The video format of a stream.</summary>
[EntityDataType(Id = "mediaStream:VideoData")]
public sealed record MediaStreamVideoData(int Width, int Height, double FrameRate);
