namespace SOLNOTEC.SDK;

using Crestron.DeviceDrivers.SDK.EntityModel;

/// <summary>The lifecycle every device adapter has; the driver runs it in this order.</summary>
public interface ICPLLCDevice
{
    Action<string> onConsole { get; set; }
    void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func);
    void RetrieveAttributes();
    void Link();
    void handleInitialization();
    void licenseStateChanged(bool state);
    void Dispose();
}
