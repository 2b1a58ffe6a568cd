/*
 * Kinds of content a media device carries, video first, then audio forms at values 1 to 4.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "mediaDevice:ContentAttribute")]
public enum MediaDeviceContentAttribute
{
    Video,
    Audio,
    StereoAudio,
    MultichannelAudio,
    MultichannelAudioDownmix,
}
