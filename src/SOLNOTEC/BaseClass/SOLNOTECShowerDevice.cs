namespace SOLNOTEC.BaseClass;

/// <summary>Where a shower is in its cycle.</summary>
public enum SOLNOTECShowerMode
{
    off,
    adjusting,
    almostReady,
    ready,
    paused,
}

/// <summary>A digital shower: its temperatures, mode, presets and timer; the screen's names are its constants.</summary>
public class SOLNOTECShowerDevice : SOLNOTECBaseDevice
{
    public const string cVersion = "1.0";
    public const string cPageName = "Shower";
    public const string cControlGroupName = "ShowerControls";
    public const string cPropertyBase = "shower";
    public const string cPropertyLicensed = "isLicensed";
    public const string cPropertyUIInitializeText = "uiMainScreen";
    public const string cPropertyUIStyle = "uiEnableDisable";
    public const string cPropertyUIIcon = "uiIcon";
    public const string cPropertyUITitle = "uiTitle";
    public const string cPropertyUIControlText = "uiMainModeDisplay";
    public const string cPropertyUIControlButton = "uiModeMenuDisplay";

    public SOLNOTECShowerMode mode { get; set; }
    public bool isRunning { get; set; }
    public bool useFahrenheit { get; set; }
    public double currentTemp { get; set; }
    public SOLNOTECRange targetTemp { get; set; } = new SOLNOTECRange();
    /// <summary>The name of the preset or outlet running.</summary>
    public string activeName { get; set; } = string.Empty;
    public bool hasTimer { get; set; }
    /// <summary>Seconds left of the run.</summary>
    public int timeRemaining { get; set; }
    public List<string> presets { get; set; } = new List<string>();

    /// <summary>Starts the given preset; 0 starts without one.</summary>
    public void setOn(int preset) => send(nameof(setOn), preset);
    public void setOff() => send(nameof(setOff));
    /// <summary>Starts a preset, numbered from 1.</summary>
    public void setPreset(int preset) => send(nameof(setPreset), preset);
    public void setTargetTemp(double temperature) => send(nameof(setTargetTemp), temperature);
}
