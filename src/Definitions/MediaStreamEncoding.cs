/*
 * Stream encodings mixing video codecs, container formats and audio codecs; every member has an
 * explicit value from 0 to 16, so reordering lines keeps the numbers.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "mediaStream:Encoding")]
public enum MediaStreamEncoding
{
    H264 = 0,
    Hevc = 1,
    Vvc = 2,
    Vp8 = 3,
    Vp9 = 4,
    Av1 = 5,
    Vc1 = 6,
    Avi = 7,
    Webm = 8,
    Mp4 = 9,
    Aac = 10,
    Aptx = 11,
    Opus = 12,
    Vorbis = 13,
    Pcm = 14,
    Mp3 = 15,
    Flac = 16,
}
