namespace SOLNOTEC.SDK;

using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.Support;

/// <summary>
/// The owner: the host-facing entity of one driver. It holds the driver's settings, its
/// properties, actions and events, its configuration and its polling.
/// </summary>
public class CPLLCIO : DriverEntity, ICPLLCOwner
{
    private SOLNOTECTimer pollTimer;

    public CPLLCIO(CPLLCSDKDeviceSettings settings = null)
    {
        Settings = settings ?? new CPLLCSDKDeviceSettings();
    }

    public CPLLCSDKDeviceSettings Settings { get; }
    public Dictionary<string, SOLNOTECProperty> Properties { get; } = new Dictionary<string, SOLNOTECProperty>();
    public Dictionary<string, SOLNOTECAction> Actions { get; } = new Dictionary<string, SOLNOTECAction>();
    public Dictionary<string, SOLNOTECEvent> Events { get; } = new Dictionary<string, SOLNOTECEvent>();
    public Dictionary<string, SOLNOTECTypeDefinition> TypeDefinitions { get; } = new Dictionary<string, SOLNOTECTypeDefinition>();

    /// <summary>Configuration items and the values the host applied.</summary>
    public CPLLCConfiguration Configuration { get; } = new CPLLCConfiguration();

    /// <summary>The configuration page handed to the host by the last endExtension.</summary>
    public DelegateDataDrivenConfigurationController ConfigurationController { get; private set; }

    public DriverEntity Entity => this;
    public CPLLCIO Base => this;

    public bool isTesting => Settings.isTesting;

    /// <summary>The licence check: false until a licence is had; nothing in the product sets it.</summary>
    public bool isLicensed { get; internal set; }

    public bool initializing { get; set; }
    public bool isInitialized { get; set; }
    public bool isEnabled { get; set; } = true;
    public bool _hasError { get; set; }

    /// <summary>Raised at each polling interval; the driver handles it.</summary>
    public event Action onPoll;

    public static DriverEntityAvailableValue CreateAvailableValue(object value, string label) => new DriverEntityAvailableValue(value, label);

    /// <summary>Starts collecting items for one configuration page.</summary>
    public void beginExtension(bool hasUI = false, bool hasAdvanced = false) => Configuration.begin();

    /// <summary>
    /// Hands the collected page to the host's configuration controller. Values the host applies
    /// are stored in Configuration (and the standard prompts take effect) before func is called.
    /// </summary>
    public void endExtension(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
    {
        ConfigurationController = new DelegateDataDrivenConfigurationController(Configuration.Items.Select(i => i.Key).ToList(), values =>
        {
            Configuration.apply(values);
            if (Configuration.has(CPLLCID.TESTING)) { Settings.isTesting = Configuration.getBool(CPLLCID.TESTING); }
            func?.Invoke(values);
        });
    }

    /// <summary>The prompts every driver offers: console output for testing.</summary>
    public void standardPromptsExtension() => Configuration.addBool(CPLLCID.TESTING, "Testing", "Write console output", Settings.isTesting);

    /// <summary>Raises onPoll at the configured interval (seconds) until stopPolling.</summary>
    public void startPolling()
    {
        stopPolling();
        long seconds = Configuration.has(CPLLCID.POLLING) ? Configuration.getLong(CPLLCID.POLLING) : CPLLCID.POLLING_DEFAULT;
        pollTimer = new SOLNOTECTimer(() => onPoll?.Invoke(), Math.Max(1, seconds), true, false);
    }

    /// <summary>Creates the screen properties: the main screen's markup (under both names its callers write) and its enable/disable form.</summary>
    public void establishPropertiesUI()
    {
        foreach (var name in new[] { "uiMainScreen", "uiEnableDisable", ab.fr(-1208968421) }) { Properties[name] = new SOLNOTECProperty<string>(this, name); }
    }

    /// <summary>Creates the properties of the device's tile: icon, title and mode lines, under every name its callers write.</summary>
    public void establishPropertiesMain()
    {
        foreach (var name in new[] { "uiIcon", "uiTitle", "uiMainModeDisplay", "uiModeMenuDisplay", ab.fr(-1208969179), ab.fr(-1208969164), ab.fr(-1208968242), ab.fr(-1208968225) }) { Properties[name] = new SOLNOTECProperty<string>(this, name); }
    }

    public void stopPolling()
    {
        pollTimer?.Dispose();
        pollTimer = null;
    }
}
