namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>The state of one stream encoder.</summary>
[EntityDataType(Id = "mediaStream:Encoder")]
public sealed record MediaStreamEncoder(bool audioStatus, bool videoStatus, string primaryUrl, long bitRate, bool hasBitRateStatus, MediaStreamEncoding? audioEncoding, MediaStreamEncoding? videoEncoding, MediaStreamVideoData resolution);
