/*
 * Tests of the HVAC overview page and the HVAC UI for a single device. The overview is built for
 * two devices and set up in order: attributes, then properties, then actions, then Link. Devices
 * are then added and updated, and the test reads the host's published properties and console
 * lines. The tests check device limits, status button text, PIN timer extension, licence changes
 * and the state changes reported for mode switches. The last test drives one device's UI in device
 * mode, with the temperature shown in Celsius.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;

public class HVACOverviewTests
{
    /// <summary>
    /// The capacity of 2 limits how many devices the overview accepts. isTesting is set before any
    /// establish step runs.
    /// </summary>
    private static (Host host, CPLLCSDKDeviceHVACOverview overview, List<string> console, List<bool> states) linked(bool isDevice = false)
    {
        var host = new Host();
        host.Owner.Settings.isDevice = isDevice;
        host.Owner.Settings.isTesting = true;
        var console = new List<string>();
        var states = new List<bool>();
        var overview = new CPLLCSDKDeviceHVACOverview(host.Owner, new SOLNOTECBaseDevice { Name = "Climate" }, 2) { onConsole = console.Add, onStateChanged = states.Add };
        // When attribute values are applied, the callback makes the overview read its attributes
        // back.
        overview.establishAttributes(values => overview.RetrieveAttributes());
        overview.establishProperties();
        overview.establishActions();
        overview.Link();
        return (host, overview, console, states);
    }

    [Fact]
    public void DevicesAreListedOnceUpToTheStatusButtonsAndLateDevicesGetTheStepsAlreadyRun()
    {
        var (host, overview, _, states) = linked();
        var upstairs = new CPLLCHVACDevice { Name = "Upstairs", ID = "1" };
        Assert.True(overview.addDevice(upstairs));
        // A device already listed, a null device, and a third device past the capacity of 2 are
        // each refused with false.
        Assert.False(overview.addDevice(upstairs));
        Assert.False(overview.addDevice(null));
        Assert.True(overview.addDevice(new CPLLCHVACDevice { Name = "Downstairs", ID = "2" }));
        Assert.False(overview.addDevice(new CPLLCHVACDevice { Name = "Attic", ID = "3" }));
        Assert.Equal((2, 2), (overview.Count, overview.Maximum));
        // Each device's name is published under the formatted key for its 1-based position.
        Assert.Equal(new[] { "Upstairs", "Downstairs" }, new[] { 1, 2 }.Select(i => host.Owner.Properties[string.Format(ab.fr(-1208943639), i)].Value));

        Assert.Contains("text1101Text1", host.Owner.Properties.Keys);
        // Applying a PIN code and a title rebuilds the screen text, which then marks the screen as
        // PIN protected and holds the first status button.
        host.Apply(("pinCode20Pin", "1234"), ("screen10Title", "Climate"));
        var screen = (string)host[ab.fr(-1208968421)];
        Assert.Contains("pin=\"true\"", screen);
        Assert.Contains("<statusButton id=\"statusButton101\"", screen);
        host.Run("button1111Press");
        Assert.Equal(new[] { true }, states);
    }

    [Fact]
    public void StatusButtonShowsNameLabelAndIconOfItsDevice()
    {
        var (host, overview, _, _) = linked();
        var device = new CPLLCHVACDevice { Name = "Upstairs", mode = "heat", currentTemp = 21.5 };
        overview.addDevice(device);
        // An update while unlicensed leaves the owner uninitialized; the next update with a
        // licence initializes it.
        host.Owner.isLicensed = false;
        overview.update(device);
        Assert.False(host.Owner.isInitialized);

        host.Owner.isLicensed = true;
        overview.update(device);
        Assert.True(host.Owner.isInitialized);
        // Outside device mode, the status shows Off at 0°C whatever the device's own mode and
        // temperature.
        Assert.Equal(("Upstairs", "Off 0°C", "off"), (host["statusButton100Name"], host["statusButton100Status"], host["statusButton100Icon"]));
        Assert.Equal(("Off", "0°C", ab.fr(-1208948961)), (host["text1001Text1"], host["text1001Text2"], host[ab.fr(-1208968242)]));

        // In device mode the device's heat mode and 21.5°C are shown.
        host.Owner.Settings.isDevice = true;
        overview.update(device);
        Assert.Equal(("Heat 21.5°C", "heat"), (host["statusButton100Status"], host["statusButton100Icon"]));
        Assert.Equal(("Heat", "21.5°C"), (host["text1001Text1"], host["text1001Text2"]));
    }

    [Fact]
    public void PressesExtendThePinTimerAndTheLicenceFollowsLicenseStateChanged()
    {
        var (host, overview, console, _) = linked();
        overview.addDevice(new CPLLCHVACDevice { Name = "Upstairs" });
        host.Run("statusButton100Press");
        // Both a status button press and a mode button press extend the PIN timer, each logging
        // one line.
        host.Run("button1012Press");
        Assert.Equal(2, console.Count(line => line.StartsWith("pinCode20 timer extended")));

        // The licence change is published at once, without an update.
        overview.licenseStateChanged(false);
        Assert.Equal(false, host[ab.fr(-1208968674)]);
    }

    [Fact]
    public void ModeButtonsSetTheDeviceInDeviceModeAndStateChangesFollowOffAndOn()
    {
        var host = new Host();
        host.Owner.Settings.isDevice = true;
        host.Owner.Settings.tempScale = CPLLCSDKTemperatureScale.Celsius;
        var device = new CPLLCHVACDevice { Name = "Upstairs", mode = "heat", currentTemp = 70 };
        var hardware = new Hardware(device);
        var states = new List<bool>();
        // A single device's UI in device mode, with Celsius display.
        var hvac = new CPLLCSDKExtensionUIHVAC(host.Owner, device, host.Owner.Settings, 1000, true) { onStateChanged = states.Add };
        hvac.establishProperties();
        hvac.establishActions();
        hvac.Link();
        hvac.initializeUI();
        // In heat mode, button1010 starts disabled and button1012 enabled.
        Assert.Equal((false, true), (host["button1010Enabled"], host["button1012Enabled"]));
        // The press sends setMode cool but does not change local state, so the label reads Off
        // until updateDeviceValues reads the device.
        host.Run("button1012Press");
        Assert.Equal(("setMode", "cool"), (hardware.Last.Command, hardware.Last.Args[0]));
        Assert.StartsWith("Off", hvac.getLabel());

        // States are reported only on a real on/off change. Leaving the initial off for heat
        // reports true, heat to cool reports nothing, and back to off reports false. The current
        // temperature of 70 is shown as (70 - 32) * 5 / 9 = 21.1°C.
        hvac.updateDeviceValues();
        device.mode = "cool";
        hvac.updateDeviceValues();
        device.mode = "off";
        hvac.updateDeviceValues();
        Assert.Equal(new[] { true, false }, states);
        Assert.Equal("Off 21.1°C", hvac.getLabel());
    }
}
