/*
 * Physical and logical connector kinds for media devices; members number from zero in order, so
 * Custom is the default and adding one anywhere but the end renumbers the rest.
 */
namespace SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

/// <summary>Device Value Definitions For Enums</summary>
[EntityDataType(Id = "mediaDevice:ConnectorType")]
public enum MediaDeviceConnectorType
{
    Custom,
    AnalogAudio,
    CoaxAudio,
    OpticalAudio,
    CompositeVideo,
    Vga,
    Rgbhv,
    Dvi,
    Hdmi,
    Stream,
    Expander,
    Generic,
    Sdi,
    DisplayPort,
    Usb,
}
