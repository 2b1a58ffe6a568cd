namespace SOLNOTEC.SDK.Device;

/// <summary>Which scale temperatures are shown in.</summary>
public enum CPLLCSDKTemperatureScale
{
    /// <summary>The scale the device reports in.</summary>
    Device,
    Celsius,
    Fahrenheit,
}

/// <summary>The settings of one driver, shared by the owner and its adapters.</summary>
public class CPLLCSDKDeviceSettings
{
    /// <summary>Console output is written while testing.</summary>
    public bool isTesting { get; set; }

    /// <summary>Commands go to a real device; otherwise the adapters simulate it.</summary>
    public bool isDevice { get; set; }

    /// <summary>The driver has a settings UI of its own.</summary>
    public bool hasUi { get; set; } = true;

    /// <summary>The kind of covering or device the driver shows.</summary>
    public string coverType { get; set; }

    /// <summary>The device reports its own moving states.</summary>
    public bool hasMultiState { get; set; }

    /// <summary>Only the device's feedback sets the state.</summary>
    public bool useOnlyFeedback { get; set; }

    /// <summary>The driver offers a switch that enables or disables its screen.</summary>
    public bool hasEnableDisable { get; set; }

    /// <summary>The driver publishes events.</summary>
    public bool hasEvents { get; set; } = true;

    /// <summary>The driver publishes actions for sequences.</summary>
    public bool hasActions { get; set; } = true;

    /// <summary>Control states are kept in the configuration.</summary>
    public bool useSaveState { get; set; } = true;

    /// <summary>The driver is shown inside an overview of several devices.</summary>
    public bool inOverview { get; set; }

    /// <summary>Event names carry the item's name.</summary>
    public bool eventItem { get; set; }

    public CPLLCSDKTemperatureScale tempScale { get; set; }

    // What the screen settings set (CPLLCSDKExtensionUIScreen) and the screens read.
    public string uiTitle { get; set; }
    public bool hasHome { get; set; }
    public bool hasRoom { get; set; }
    public bool hasTileOnly { get; set; }
    public bool hasClick { get; set; }
    public string iconOpen { get; set; } = string.Empty;
    public string iconClose { get; set; } = string.Empty;

    /// <summary>Set from the PIN code control: a PIN guards the screen.</summary>
    public bool hasPin { get; set; }

    /// <summary>True when temperatures are shown in Celsius; the device's own scale decides unless one is chosen.</summary>
    public bool isCelsius(bool deviceCelsius) => tempScale switch
    {
        CPLLCSDKTemperatureScale.Celsius => true,
        CPLLCSDKTemperatureScale.Fahrenheit => false,
        _ => deviceCelsius,
    };
}
