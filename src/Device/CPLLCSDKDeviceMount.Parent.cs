/*
 * Runs one lifecycle over a group of controls: each step walks controls, the buttons first and
 * then the sliders, and calls the same step on each. The expected order is establishAttributes,
 * RetrieveAttributes once the host applies values, the establish steps, Link,
 * handleInitialization, then licenseStateChanged as the licence changes, and Dispose. Properties
 * must be established before handleInitialization, because setProperty skips names not yet
 * registered, so initial values would be dropped.
 */
namespace SOLNOTEC.SDK.Device;

using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.SDK.Extension;

/// <summary>
/// The parent of the controls its creator hands it (boost, schedules, on-values, other values,
/// duration and speed); it runs their lifecycle over ui_buttons and ui_sliders.
/// </summary>
public partial class CPLLCSDKDeviceMount
{
    private Action<string> _onConsole;
    public Action<string, Exception> onException;
    private readonly ICPLLCOwner owner;
    private readonly CPLLCSDKExtensionUIButton boost;
    private readonly CPLLCSDKExtensionUIButton schedules;
    private readonly IEnumerable<CPLLCSDKExtensionUIButton> onValues;
    private readonly IEnumerable<CPLLCSDKExtensionUIButton> otherValues;
    private readonly CPLLCSDKExtensionUISlider<long> duration;
    private readonly CPLLCSDKExtensionUISlider<long> speed;

    public CPLLCSDKDeviceMount(ICPLLCOwner owner, CPLLCSDKExtensionUIButton boost, CPLLCSDKExtensionUIButton schedules, IEnumerable<CPLLCSDKExtensionUIButton> onValues,
        IEnumerable<CPLLCSDKExtensionUIButton> otherValues, CPLLCSDKExtensionUISlider<long> duration, CPLLCSDKExtensionUISlider<long> speed)
    {
        this.owner = owner;
        this.boost = boost;
        this.schedules = schedules;
        this.onValues = onValues;
        this.otherValues = otherValues;
        this.duration = duration;
        this.speed = speed;
    }

    public Action<string> onConsole
    {
        // Returns the handler only while the owner is testing, or when there is no owner;
        // otherwise it returns null, so nothing is written.
        get => (owner?.isTesting ?? true) ? _onConsole : null;
        set => _onConsole = value;
    }

    /// <summary>
    /// Built anew on each access, so every step sees the current button and slider sequences in the
    /// same order.
    /// </summary>
    private IEnumerable<CPLLCSDKExtensionUIBase> controls => ui_buttons.Concat<CPLLCSDKExtensionUIBase>(ui_sliders);

    public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
    {
        // beginExtension clears the configuration items, so the page holds only what these
        // controls add before endExtension.
        owner.beginExtension(true, false);
        foreach (var button in ui_buttons) { button.establishAttributes(); }
        // Each slider offers its current Value as the default of its configuration item.
        foreach (var slider in ui_sliders) { slider.establishAttributes(slider.Value); }
        owner.endExtension(func);
    }

    public void RetrieveAttributes()
    {
        // Reads the applied configuration back into each control; it is meant to run from the
        // endExtension callback, after the values are stored.
        foreach (var control in controls) { control.retrieveAttributes(); }
    }

    public void establishProperties()
    {
        foreach (var control in controls) { control.establishProperties(); }
    }

    public void establishActions()
    {
        foreach (var control in controls) { control.establishActions(); }
    }

    public void establishEvents()
    {
        foreach (var control in controls) { control.establishEvents(); }
    }

    public void Link()
    {
        onConsole?.Invoke($"{GetType().Name} Link [buttons={ui_buttons.Count()}, sliders={ui_sliders.Count()}]");
        foreach (var control in controls)
        {
            // Each control gets the raw handler and applies its own testing check, so output
            // follows later changes to testing.
            control.onConsole = _onConsole;
            control.onException = onException;
            control.Link(owner.isTesting);
        }
    }

    public void handleInitialization()
    {
        // Publishes each control's starting state; a button, for example, publishes its text and
        // icon and takes its enabled state from Value.active.
        foreach (var control in controls) { control.initializeUI(); }
    }

    /// <summary>The controls are enabled only while licensed.</summary>
    public void licenseStateChanged(bool state)
    {
        // Visibility is always published as true; only the enabled state follows the licence, so
        // an unlicensed driver still shows its controls.
        foreach (var control in controls) { control.updateUI(true, state); }
    }

    public void Dispose()
    {
        foreach (var control in controls) { control.Dispose(); }
    }
}
