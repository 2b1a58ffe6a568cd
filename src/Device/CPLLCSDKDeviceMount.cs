/*
 * Exposes the mount's UI controls as two lazily built sequences, one of buttons and one of
 * long-valued sliders. Each enumeration reads the backing fields at that moment, so it reflects
 * whichever controls exist then; optional single controls are skipped when null.
 */
namespace SOLNOTEC.SDK.Device;

#nullable disable

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using global::System.Linq;
using global::System.Threading.Tasks;

/// <summary>Device Driver SDK Parent Mount</summary>
public partial class CPLLCSDKDeviceMount : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
{
    /// <summary>
    /// Yields boost and schedules only when set, then every item of onValues followed by
    /// otherValues; those two collections are not null-checked, so enumeration throws if either is
    /// null.
    /// </summary>
    public IEnumerable<CPLLCSDKExtensionUIButton> ui_buttons
    {
        get
        {
            if (boost != null)
            {
                yield return boost;
            }

            if (schedules != null)
            {
                yield return schedules;
            }

            foreach (CPLLCSDKExtensionUIButton item in this.onValues)
            {
                yield return item;
            }

            foreach (CPLLCSDKExtensionUIButton item in this.otherValues)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Yields duration and then speed, each only when set, giving zero to two sliders.
    /// </summary>
    public IEnumerable<CPLLCSDKExtensionUISlider<long>> ui_sliders
    {
        get
        {
            if (duration != null)
            {
                yield return duration;
            }

            if (speed != null)
            {
                yield return speed;
            }
        }
    }
}
