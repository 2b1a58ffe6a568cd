namespace SOLNOTEC.SDK.Device;

#nullable disable

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using global::System.Linq;
using global::System.Threading.Tasks;

/// <summary>Device Driver SDK Parent Shower</summary>
public partial class CPLLCSDKDeviceShower : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
{
    public IEnumerable<CPLLCSDKExtensionUIButton> ui_buttons
    {
        get
        {
            // on and off are yielded without null checks, then QuickButtons, which must not be
            // null.
            yield return on;
            yield return off;

            foreach (CPLLCSDKExtensionUIButton item in this.QuickButtons)
            {
                yield return item;
            }
        }
    }
}
