namespace SOLNOTEC.SDK.Device;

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
}
