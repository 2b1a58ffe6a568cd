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
            // poweronoff and power are yielded without null checks, then onValues, which must not
            // be null.
            yield return poweronoff;
            yield return power;

            foreach (CPLLCSDKExtensionUIButton item in this.onValues)
            {
                yield return item;
            }
        }
    }
}
