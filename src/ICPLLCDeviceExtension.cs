namespace SOLNOTEC.SDK;

using SOLNOTEC.SDK.Extension;

/// <summary>An adapter that shows UI controls: the buttons and sliders it offers.</summary>
public interface ICPLLCDeviceExtension
{
    IEnumerable<CPLLCSDKExtensionUIButton> ui_buttons => Enumerable.Empty<CPLLCSDKExtensionUIButton>();

    IEnumerable<CPLLCSDKExtensionUISlider<long>> ui_sliders => Enumerable.Empty<CPLLCSDKExtensionUISlider<long>>();
}
