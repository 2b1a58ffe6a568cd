/*
 * Gives a button-list device an interlock list, built by newList from the device's cover type;
 * Current and setMode reach that list by casting _list.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device {
  public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList {
    public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number) {
    }

    protected override CPLLCSDKExtensionUIButtonList newList(string item, int number) {
      onConsole?.Invoke(string.Format("CPLLCSDKDeviceListInterlock newList {0} {1} {2}", Name, item, number));
      return new CPLLCSDKExtensionUIListInterlock(owner, device.coverType, 100, item, number);
    }

    /// <summary>
    /// If _list is null or another list type, the cast yields null and an empty string is returned.
    /// </summary>
    public string Current => (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;

    /// <summary>
    /// The mode is logged even when _list is not an interlock list, and the call is then skipped.
    /// </summary>
    public void setMode(string mode) {
      onConsole?.Invoke("CPLLCSDKDeviceListInterlock setMode " + Name + " mode " + mode);
      (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
    }
  }
}
