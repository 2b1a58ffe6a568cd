/*
 * Wraps a list-buttons device in one button-list control and forwards each lifecycle step to it:
 * attributes, properties, actions, events, Link, initialization, licence changes and disposal.
 * Link connects the list's press callback to device.setButton, so a pressed name reaches the
 * hardware. The device's names are pushed to the list both at Link and at handleInitialization.
 */
namespace SOLNOTEC.SDK.Device;

using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

/// <summary>
/// Presents a list-buttons device as a list of named buttons, made through newList; a press
/// sends the device the pressed name.
/// </summary>
public class CPLLCSDKDeviceButtonList : ICPLLCDevice, IDisposable
{
    private Action<string> _onConsole;
    public Action<string, Exception> onException;
    protected readonly ICPLLCOwner owner;
    protected readonly SOLNOTECListButtonsDevice device;
    protected readonly CPLLCSDKExtensionUIButtonList _list;

    public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10)
    {
        this.owner = owner;
        this.device = device;
        _list = newList(item, number);
    }

    public Action<string> onConsole
    {
        // With no owner the handler is handed out; with an owner, only while it is testing, so
        // output stops as soon as testing is turned off.
        get => (owner?.isTesting ?? true) ? _onConsole : null;
        set => _onConsole = value;
    }

    public string Name => device.Name;

    /// <summary>
    /// The list is built with the device's coverType and id 100; the constructor calls this once
    /// and keeps the result for the adapter's lifetime.
    /// </summary>
    protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number) => new CPLLCSDKExtensionUIButtonList(owner, device.coverType, 100, item, number);

    public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
    {
        // beginExtension clears the configuration items, so the page handed over by endExtension
        // holds only what the list adds between these calls.
        owner.beginExtension(true, false);
        _list.establishAttributes();
        owner.endExtension(func);
    }

    public void RetrieveAttributes() => _list.retrieveAttributes();

    public void establishProperties() => _list.establishProperties();

    public void establishActions() => _list.establishActions();

    public void establishEvents() => _list.establishEvents();

    public void Link()
    {
        onConsole?.Invoke($"{GetType().Name} Link {Name} [{string.Join(", ", device.names)}]");
        // The raw handler is passed on, not the gated getter, so the list applies its own testing
        // check each time it writes.
        _list.onConsole = _onConsole;
        _list.onException = onException;
        _list.onButtonPressed = device.setButton;
        _list.Link(owner.isTesting);
        _list.setNames(device.names);
    }

    public void handleInitialization() => _list.setNames(device.names);

    /// <summary>The buttons are enabled only while licensed.</summary>
    public void licenseStateChanged(bool state) => _list.updateUI(true, state);

    public void Dispose() => _list.Dispose();
}
