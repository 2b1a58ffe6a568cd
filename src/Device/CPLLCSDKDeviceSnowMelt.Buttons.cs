namespace SOLNOTEC.SDK.Device;

#nullable disable

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using global::System.Linq;
using global::System.Threading.Tasks;

/// <summary>Device Driver SDK Parent SnowMelt</summary>
public partial class CPLLCSDKDeviceSnowMelt : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
{
    public IEnumerable<CPLLCSDKExtensionUIButton> ui_buttons
    {
        get
        {
            // Always yields exactly two items, _buttonUpdateMelt then _buttonResetMelt, even if either is null.
            yield return _buttonUpdateMelt;
            yield return _buttonResetMelt;
        }
    }
}
