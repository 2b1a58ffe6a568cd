/*
 * Lists what an adapter or control reaches through its owner: settings, name-keyed registries,
 * configuration, host entity, IO base, state flags, extension setup and polling.
 */
namespace SOLNOTEC.SDK;

using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;

/// <summary>The owner every adapter and control takes: one per driver.</summary>
public interface ICPLLCOwner
{
    CPLLCSDKDeviceSettings Settings { get; }
    /// <summary>
    /// Types in this document store into these registries by indexer assignment, so a repeated name
    /// replaces the earlier entry.
    /// </summary>
    Dictionary<string, SOLNOTECProperty> Properties { get; }
    Dictionary<string, SOLNOTECAction> Actions { get; }
    Dictionary<string, SOLNOTECEvent> Events { get; }
    Dictionary<string, SOLNOTECTypeDefinition> TypeDefinitions { get; }
    CPLLCConfiguration Configuration { get; }
    /// <summary>
    /// SOLNOTECEvent.Trigger raises events on this entity, and SOLNOTECProperty reports value
    /// changes to its change tracker.
    /// </summary>
    DriverEntity Entity { get; }
    CPLLCIO Base { get; }
    bool isTesting { get; }
    bool isLicensed { get; }
    bool initializing { get; }
    bool isInitialized { get; set; }
    bool isEnabled { get; }
    void beginExtension(bool hasUI = false, bool hasAdvanced = false);
    void endExtension(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func);
    void standardPromptsExtension();
    void startPolling();
    void stopPolling();
}
