/*
 * Tests a snow-melt adapter's main screen, status text, button states, melt events and melt-group
 * attribute. The helper applies owner settings first, builds an idle, enabled Fahrenheit device
 * with slab and outdoor readings and a melt-group range of 1 to 8, and runs the full lifecycle
 * through initialization. Tests then change device fields and call update to see what is
 * published.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;

public class SnowMeltTests
{
    private static (Host host, SOLNOTECSnowMeltDevice device, Hardware hardware, CPLLCSDKDeviceSnowMelt adapter) linked(Action<CPLLCSDKDeviceSettings> settings = null)
    {
        var host = new Host();
        settings?.Invoke(host.Owner.Settings);
        var device = new SOLNOTECSnowMeltDevice
        {
            Name = "Drive", hasStartStop = true, hasSlabTemp = true, slabTemp = 40, hasOutdoorTemp = true, outdoorTemp = 28, useFahrenheit = true,
            isEnabled = true, mode = SOLNOTECSnowMeltMode.idle, hasMeltGroup = true, meltGroup = new SOLNOTECRange(1, 8, 1, 3),
        };
        var hardware = new Hardware(device);
        var adapter = new CPLLCSDKDeviceSnowMelt(host.Owner, device);
        adapter.establishAttributes(values => adapter.RetrieveAttributes());
        adapter.establishProperties();
        adapter.establishActions();
        adapter.establishEvents();
        adapter.Link();
        adapter.handleInitialization();
        return (host, device, hardware, adapter);
    }

    [Fact]
    public void MainScreenShowsTheButtonsAndStartAndStopReachTheDevice()
    {
        var (host, _, hardware, _) = linked();
        var screen = (string)host["uiMainScreen"];
        Assert.Contains("<page name=\"Main\" main=\"true\">", screen);
        Assert.Contains("id=\"button40\"", screen);
        Assert.Contains("id=\"button41\"", screen);
        host.Run("button40Press");
        host.Run("button41Press");
        // Button 40 sends start and button 41 sends stop.
        Assert.Equal(new[] { "setStart", "setStop" }, hardware.Commands.Select(c => c.Command));
    }

    [Fact]
    public void UpdatePublishesModeTemperaturesAndButtonStates()
    {
        var (host, device, _, adapter) = linked();
        // The temperatures carry the Fahrenheit unit as the HTML entity "&deg;F", and the mode
        // display combines the status with the slab temperature.
        Assert.Equal(("SYSTEM IDLE", "Slab Temp - 40&deg;F", "Outdoor Temp - 28&deg;F"), (host["text30Text1"], host["text30Text2"], host["text30Text3"]));
        Assert.Equal("SYSTEM IDLE - 40&deg;F", host["uiMainModeDisplay"]);
        Assert.Equal((true, true), (host["button40Enabled"], host["button41Enabled"]));

        device.isMelting = true;
        device.isEnabled = false;
        adapter.update();
        // While melting on a disabled system, both start and stop are disabled.
        Assert.Equal((false, false), (host["button40Enabled"], host["button41Enabled"]));

        device.isAvailable = false;
        device.isMelting = false;
        adapter.update();
        // When the device is unavailable, the status reads "SYSTEM UNAVAILABLE" and isLicensed is
        // published false alongside the disabled buttons.
        Assert.Equal(("SYSTEM UNAVAILABLE", false, false), (host["text30Text1"], host["button40Enabled"], host["isLicensed"]));
    }

    [Fact]
    public void MeltEventsFireOnAChangeOfMeltingUnlessTheModeIsOff()
    {
        var (host, device, _, adapter) = linked();
        device.isMelting = true;
        adapter.update();
        device.isMelting = false;
        adapter.update();
        // Each change in melting raises one event: started when it turns on, stopped when it turns
        // off.
        Assert.Equal(new[] { CPLLCSDKDeviceSnowMelt.ceStarted, CPLLCSDKDeviceSnowMelt.ceStopped }, host.Events);

        device.mode = SOLNOTECSnowMeltMode.off;
        device.isMelting = true;
        adapter.update();
        // With the mode off, a change in melting raises no event, so the count stays at 2.
        Assert.Equal(2, host.Events.Count);

        var (quiet, quietDevice, _, quietAdapter) = linked(s => s.hasEvents = false);
        quietDevice.isMelting = true;
        quietAdapter.update();
        // With events off in settings, melting raises nothing.
        Assert.Empty(quiet.Events);
    }

    [Fact]
    public void MeltGroupAttributeIsSentAndFallsBackWhenOutOfRange()
    {
        var (host, device, hardware, _) = linked();
        host.Apply((CPLLCSDKDeviceSnowMelt.ioMeltGroup, 5L));
        // The melt group is sent as an integer, so 5 arrives as 5.
        Assert.Equal(("setMeltGroup", 5), (hardware.Last.Command, hardware.Last.Args[0]));
        host.Apply((CPLLCSDKDeviceSnowMelt.ioMeltGroup, 12L));
        // The value 12 lies outside the 1 to 8 range, so the last command still carries 5 and the
        // device range keeps 5.
        Assert.Equal(5, hardware.Last.Args[0]);
        Assert.Equal(5d, device.meltGroup.value);
    }

    [Fact]
    public void UiButtonsListItsTwoButtons()
    {
        var (_, _, _, adapter) = linked();
        // Only the update and reset buttons are listed, in that order.
        Assert.Equal(new[] { "UPDATE MELT", "RESET MELT" }, ((ICPLLCDeviceExtension)adapter).ui_buttons.Select(b => b.Value.text));
    }
}
