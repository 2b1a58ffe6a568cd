/*
 * Checks a shower adapter's main screen, PIN lock, display updates, temperature conversion, mode
 * events and buttons. The helper lets each test change the owner's settings before the device
 * exists. It then runs the full lifecycle in order: attributes (which read themselves back),
 * properties, actions, events, Link and initialization. The device target range is given in
 * Fahrenheit or Celsius to match useFahrenheit, so the tests can check conversion both ways.
 * Screen content is read back as the markup string the host holds.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;

public class ShowerTests
{
    private static (Host host, SOLNOTECShowerDevice device, Hardware hardware, CPLLCSDKDeviceShower adapter) linked(Action<CPLLCSDKDeviceSettings> settings = null, bool useFahrenheit = false)
    {
        var host = new Host();
        settings?.Invoke(host.Owner.Settings);
        var device = new SOLNOTECShowerDevice
        {
            Name = "Master", useFahrenheit = useFahrenheit, targetTemp = useFahrenheit ? new SOLNOTECRange(60, 113, 1, 100) : new SOLNOTECRange(15, 45, 1, 38),
            currentTemp = 30, presets = { "Morning", "Evening" },
        };
        var hardware = new Hardware(device);
        var adapter = new CPLLCSDKDeviceShower(host.Owner, device);
        adapter.establishAttributes(values => adapter.RetrieveAttributes());
        adapter.establishProperties();
        adapter.establishActions();
        adapter.establishEvents();
        adapter.Link();
        // Initialization runs last so the main screen and initial values are published before any
        // test reads them.
        adapter.handleInitialization();
        return (host, device, hardware, adapter);
    }

    private static string screen(Host host) => (string)host["uiMainScreen"];

    [Fact]
    public void MainScreenIsBuiltWithThePinEntryOnceAPinIsSet()
    {
        var (host, _, _, _) = linked();
        Assert.Contains("<page name=\"Shower\" main=\"true\">", screen(host));
        Assert.Contains("id=\"button40\"", screen(host));
        Assert.Contains("id=\"button109\"", screen(host));
        // The PIN entry element appears in the markup only once a PIN has been set.
        Assert.DoesNotContain("<pinCode", screen(host));

        host.Apply(("pinCode20Pin", "1234"));
        Assert.Contains("<pinCode", screen(host));
        Assert.Contains("pin=\"true\"", screen(host));
        // Setting a PIN makes the pin entry visible and starts it locked.
        Assert.Equal((true, true), (host["pinCode20Locked"], host["pinCode20Visible"]));
    }

    [Fact]
    public void PinUnlocksOnlyWithTheRightPinAndLocksAgainWhenItsTimerRunsOut()
    {
        var (host, _, _, adapter) = linked();
        host.Apply(("pinCode20Pin", "1234"));
        // A wrong PIN leaves the entry locked; the right one unlocks it.
        host.Run("pinCode20Unlock", ("pin", "0000"));
        Assert.Equal(true, host["pinCode20Locked"]);
        host.Run("pinCode20Unlock", ("pin", "1234"));
        Assert.Equal(false, host["pinCode20Locked"]);

        // The PIN element and its relock timer are private, so reflection reaches them to end the
        // timer at once instead of waiting.
        var pinCode = (CPLLCSDKExtensionUIPinCode)typeof(CPLLCSDKDeviceShower).GetField("_pinCode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(adapter);
        Host.Expire((SOLNOTEC.Support.SOLNOTECTimer)typeof(CPLLCSDKExtensionUIPinCode).GetField("timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(pinCode));
        Assert.True(Host.WaitFor(() => Equals(host["pinCode20Locked"], true)));
    }

    [Fact]
    public void UpdatePublishesDisplayGaugeSliderAndButtons()
    {
        var (host, device, _, adapter) = linked();
        device.mode = SOLNOTECShowerMode.ready;
        device.isRunning = true;
        device.currentTemp = 37.5;
        device.activeName = "Morning";
        device.hasTimer = true;
        device.timeRemaining = 125;
        adapter.update();
        // The 125 seconds remaining are shown as minutes and seconds, "2:05". The second line
        // shows the current then the target temperature.
        Assert.Equal(("Ready", "37.5°C > 38°C", "Morning", "2:05"), (host["text30Text1"], host["text30Text2"], host["text30Text3"], host["text30Text4"]));
        Assert.Equal((38L, "37.5°C", "38°C", "Ready"), (host["gauge60Value"], host["gauge60Line1"], host["gauge60Line2"], host["gauge60Line3"]));
        Assert.Equal(38L, host["slider50Value"]);
        Assert.Equal(("Morning", true), (host["button100Text"], host["button100Visible"]));
        // Preset buttons beyond the device's two presets keep default names such as "Preset 3" and
        // are hidden.
        Assert.Equal(("Preset 3", false), (host["button102Text"], host["button102Visible"]));
        Assert.Equal("Ready at 37.5°C", host["uiMainModeDisplay"]);

        device.isAvailable = false;
        adapter.update();
        // When the device is unavailable, the status line reads "Unavailable" and the buttons are
        // disabled.
        Assert.Equal((false, false, "Unavailable"), (host["button40Enabled"], host["button100Enabled"], host["text30Text1"]));
    }

    [Fact]
    public void TemperaturesConvertBothWaysAndOnlyADeviceGetsSliderChanges()
    {
        var (host, _, hardware, _) = linked(s => { s.tempScale = CPLLCSDKTemperatureScale.Fahrenheit; s.isDevice = true; });
        // With the owner in Fahrenheit, the Celsius range 15 to 45 shows as 59 to 113, and the 38
        // target shows as 100.
        Assert.Equal(new Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValueRange(59, 113, 1), host["slider50Range"]);
        Assert.Equal(100L, host["slider50Value"]);
        host.Run("slider50Set", ("value", 100L));
        // A slider value of 100 in Fahrenheit is sent back to the Celsius device as 38.
        Assert.Equal(("setTargetTemp", 38d), (hardware.Last.Command, hardware.Last.Args[0]));

        var (celsius, _, celsiusHardware, _) = linked(s => { s.tempScale = CPLLCSDKTemperatureScale.Celsius; s.isDevice = true; }, useFahrenheit: true);
        Assert.Equal(38L, celsius["slider50Value"]);
        Assert.Equal(10L, ((Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValueRange)celsius["gauge60Range"]).Min);
        // The asserted 37.8 equals the device's 100°F target converted to one decimal place.
        Assert.Equal(("37.8°C", "37.8°C"), (celsius["text30Text2"], celsius["gauge60Line2"]));
        celsius.Run("slider50Set", ("value", 40L));
        // A Celsius slider value of 40 is sent to the Fahrenheit device as 104.
        Assert.Equal(104d, celsiusHardware.Last.Args[0]);

        var (simulated, _, simulatedHardware, _) = linked();
        simulated.Run("slider50Set", ("value", 40L));
        // Without device mode, slider changes send no command.
        Assert.Empty(simulatedHardware.Commands);
    }

    [Fact]
    public void ModeEventsFireOncePerChangeAndOnlyWhenEventsAreOn()
    {
        var (host, device, _, adapter) = linked();
        device.mode = SOLNOTECShowerMode.ready;
        adapter.update();
        adapter.update();
        device.mode = SOLNOTECShowerMode.off;
        adapter.update();
        // Two updates in the same mode raise only one event, and the change to off raises another.
        Assert.Equal(new[] { "shower_event_ready", "shower_event_off" }, host.Events);

        var (quiet, quietDevice, _, quietAdapter) = linked(s => s.hasEvents = false);
        quietDevice.mode = SOLNOTECShowerMode.ready;
        quietAdapter.update();
        Assert.Empty(quiet.Events);
        // With events off, no events are raised or registered.
        Assert.Empty(quiet.Owner.Events);
    }

    [Fact]
    public void ButtonsSendPresetNumbersAndOnOff()
    {
        var (host, _, hardware, _) = linked();
        host.Run("button100Press");
        host.Run("button109Press");
        host.Run("button40Press");
        host.Run("button41Press");
        // Preset buttons send their one-based number: button100 sends 1 and button109 sends 10.
        // The on button sends setOn with 0.
        Assert.Equal(new[] { ("setPreset", (object)1), ("setPreset", 10), ("setOn", 0) }, hardware.Commands.Take(3).Select(c => (c.Command, c.Args[0])));
        Assert.Equal("setOff", hardware.Last.Command);
    }

    [Fact]
    public void EnableDisableSwitchSwapsTheScreen()
    {
        var (host, _, _, _) = linked(s => s.hasEnableDisable = true);
        host.Run("toggle0Set", ("value", false));
        // Turning the switch off removes the main buttons from the screen, shows the clear icon
        // and "Unassigned", and marks the owner disabled.
        Assert.DoesNotContain("button40", screen(host));
        Assert.Equal(("bti-clear-icon", "Unassigned"), (host["uiEnableDisable"], host["uiMainModeDisplay"]));
        Assert.False(host.Owner.isEnabled);
        host.Run("toggle0Set", ("value", true));
        Assert.Contains("button40", screen(host));
        Assert.Equal("", host["uiEnableDisable"]);
    }

    [Fact]
    public void UiButtonsListOnOffAndPresets()
    {
        var (_, _, _, adapter) = linked();
        // The list starts with the Ready and Off buttons, then ten presets, whatever number of
        // presets the device has.
        Assert.Equal(new[] { "Ready", "Off" }.Concat(Enumerable.Range(1, 10).Select(i => $"Preset {i}")), ((ICPLLCDeviceExtension)adapter).ui_buttons.Select(b => b.Value.text));
    }
}
