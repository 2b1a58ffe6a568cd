namespace SOLNOTEC.SDK.Extension;

using System.Globalization;
using SOLNOTEC.SDK.Device;

/// <summary>
/// One heating and cooling device's page: its mode and temperature, and a button per mode. A
/// press sets the mode, on the device in device mode, else in the page's own state.
/// </summary>
public class CPLLCSDKExtensionUIHVAC : CPLLCSDKExtensionUIBase
{
    public static readonly string[] cModes = { "off", "heat", "cool", "auto" };

    private readonly CPLLCHVACDevice device;
    private readonly bool useFahrenheit;
    private readonly CPLLCSDKExtensionUITextDisplay display;
    private readonly List<CPLLCSDKExtensionUIButton> buttons = new List<CPLLCSDKExtensionUIButton>();
    private string mode = "off";
    private double temperature;

    /// <param name="useFahrenheit">The device reports temperatures in Fahrenheit.</param>
    public CPLLCSDKExtensionUIHVAC(ICPLLCOwner owner, CPLLCHVACDevice device, CPLLCSDKDeviceSettings settings, int id, bool useFahrenheit) : base(owner, settings, settings?.coverType, id)
    {
        Prefix = "hvac";
        this.device = device;
        this.useFahrenheit = useFahrenheit;
        display = new CPLLCSDKExtensionUITextDisplay(owner, settings?.coverType, id + 1, 2);
        for (int i = 0; i < cModes.Length; i++)
        {
            var text = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(cModes[i]);
            buttons.Add(new CPLLCSDKExtensionUIButton(owner, settings?.coverType, id + 10 + i,
                new CPLLCSDKUIXButton { text = text, uiText = text, icon = cModes[i], noAttributes = true })
            {
                hasSequence = settings?.hasActions ?? true,
                hasEvent = settings?.hasEvents ?? true,
            });
        }
    }

    /// <summary>Runs on every press of a mode button.</summary>
    public Action onButtonPressed { get; set; }

    /// <summary>Runs with true when the mode changes from off, with false when it changes to off.</summary>
    public Action<bool> onStateChanged { get; set; }

    public override IEnumerable<CPLLCSDKExtensionUIBase> ChildElements => buttons.Prepend<CPLLCSDKExtensionUIBase>(display);

    public override void Link(bool isTesting = false)
    {
        base.Link(isTesting);
        for (int i = 0; i < cModes.Length; i++)
        {
            var selected = cModes[i];
            buttons[i].onButtonPressed = () => setMode(selected);
        }
    }

    public void setMode(string selected)
    {
        onConsole?.Invoke($"{Id} mode {selected} requested [{device.Name}, mode={mode}, isDevice={getSettings().isDevice}].");
        onButtonPressed?.Invoke();
        if (getSettings().isDevice)
        {
            device.setMode(selected);
            return;
        }
        apply(selected, temperature);
        updateUI();
    }

    /// <summary>Takes the device's mode and temperature.</summary>
    public void updateDeviceValues() => apply(device.mode, device.currentTemp);

    private void apply(string newMode, double newTemperature)
    {
        var wasOn = mode != "off";
        mode = newMode ?? "off";
        temperature = newTemperature;
        if (wasOn != (mode != "off")) { onStateChanged?.Invoke(!wasOn); }
    }

    private bool celsius => getSettings().isCelsius(!useFahrenheit);

    private string temperatureText()
    {
        var shown = celsius == !useFahrenheit ? temperature : celsius ? (temperature - 32d) * 5d / 9d : temperature * 9d / 5d + 32d;
        return $"{Math.Round(shown, 1).ToString(CultureInfo.InvariantCulture)}{(celsius ? "°C" : "°F")}";
    }

    private string modeText() => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(mode);

    /// <summary>The status button's label: the mode and the temperature.</summary>
    public string getLabel() => $"{modeText()} {temperatureText()}";

    /// <summary>The status button's icon: the icon of the current mode's button, which is the mode's name.</summary>
    public string getIcon() => cModes.Contains(mode) ? mode : string.Empty;

    /// <summary>The buttons' own initializeUI enables each of them, so the page shows its mode after them.</summary>
    public override void initializeUI()
    {
        base.initializeUI();
        updateUI();
    }

    public override void updateUI(bool visible = true, bool enabled = true)
    {
        base.updateUI(visible, enabled);
        display.setText(modeText(), temperatureText());
        for (int i = 0; i < cModes.Length; i++)
        {
            buttons[i].updateUI(buttons[i].Value.uiText, buttons[i].Value.icon, visible, enabled && cModes[i] != mode);
        }
    }

    public override string createUI(int indent = 12) => display.createUI(indent) +
        CPLLCSDKUIX.uiButtonGroupBegin(indent) + string.Concat(buttons.Select(b => b.createUI(indent + 3))) + CPLLCSDKUIX.uiButtonGroupEnd(indent);
}
