/*
 * Tests of the fan adapter, driven through the host's actions. In simulated mode an action changes
 * the fan device and publishes the result. In device mode (Settings.isDevice) it sends a command
 * and leaves the device unchanged. Speeds map between the host's named FanSpeed values and the
 * device's numeric steps. Presets are matched by name. Commands are dropped while the owner is
 * unlicensed or the device is unavailable.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;

public class FanTests
{
    /// <summary>
    /// The adapter is disposed right after linking; the actions stay on the owner and the tests
    /// drive them there.
    /// </summary>
    private static (Host host, SOLNOTECFanDevice device, Hardware hardware, List<bool> states, CPLLCSDKDeviceFanModel adapter) linked(double maxSpeed = 6, bool isDevice = false, bool licensed = true)
    {
        var host = new Host(licensed);
        // Set on the owner before the adapter is built, so the adapter runs in the chosen mode
        // from the start.
        host.Owner.Settings.isDevice = isDevice;
        var device = new SOLNOTECFanDevice
        {
            Name = "Ceiling", hasSetSpeed = true, hasDirection = true, hasPresets = true,
            speed = new SOLNOTECRange(1, maxSpeed, 1, 1), presets = { "Breeze", "Sleep" },
        };
        var hardware = new Hardware(device);
        var states = new List<bool>();
        // Each on/off state the adapter reports is collected, so tests can check the sequence of
        // state changes.
        var adapter = new CPLLCSDKDeviceFanModel(host.Owner, device) { onStateChanged = states.Add };
        adapter.Link();
        adapter.Dispose();
        return (host, device, hardware, states, adapter);
    }

    [Fact]
    public void OnAndOffChangeTheSimulatedFan()
    {
        var (host, device, _, states, _) = linked();
        host.Run(CPLLCID.ON);
        Assert.True(device.isOn);
        Assert.Equal(true, host[CPLLCID.ON]);
        host.Run(CPLLCID.OFF);
        Assert.Equal(false, host[CPLLCID.ON]);
        Assert.Equal(new[] { true, false }, states);
    }

    [Fact]
    public void SpeedsMapOntoTheDeviceStepsAndBack()
    {
        var (host, device, _, _, _) = linked();
        // With six steps the host is offered Off plus five named speeds.
        Assert.Equal(new[] { FanSpeed.Off, FanSpeed.Low, FanSpeed.MediumLow, FanSpeed.Medium, FanSpeed.MediumHigh, FanSpeed.High }, (ICollection<FanSpeed>)host[CPLLCID.AVAILABLE_SPEEDS]);
        // The speed may be given as its name; Medium lands on step 3 and turns the fan on.
        host.Run(CPLLCID.SPEED, (SOLNOTECTag.SPEED, "Medium"));
        Assert.Equal(3d, device.speed.value);
        Assert.True(device.isOn);
        Assert.Equal(FanSpeed.Medium, host[CPLLCID.SPEED]);
        host.Run(CPLLCID.SPEED, (SOLNOTECTag.SPEED, FanSpeed.High));
        Assert.Equal(6d, device.speed.value);
        // Off turns the fan off rather than setting a step.
        host.Run(CPLLCID.SPEED, (SOLNOTECTag.SPEED, FanSpeed.Off));
        Assert.False(device.isOn);
        Assert.Equal(FanSpeed.Off, host[CPLLCID.SPEED]);

        // With only two steps, Medium leaves the fan off, while High still maps to the top step,
        // 2.
        var (twoSteps, twoStepDevice, _, _, _) = linked(maxSpeed: 2);
        twoSteps.Run(CPLLCID.SPEED, (SOLNOTECTag.SPEED, FanSpeed.Medium));
        Assert.False(twoStepDevice.isOn);
        twoSteps.Run(CPLLCID.SPEED, (SOLNOTECTag.SPEED, FanSpeed.High));
        Assert.Equal(2d, twoStepDevice.speed.value);
    }

    [Fact]
    public void ReverseAndDefaultSetTheDirection()
    {
        var (host, device, _, _, _) = linked();
        host.Run(CPLLCID.REVERSE);
        Assert.True(device.isReverse);
        Assert.Equal(true, host[CPLLCID.REVERSE]);
        host.Run(CPLLCID.DEFAULT);
        Assert.False(device.isReverse);
    }

    [Fact]
    public void PresetsAreTakenOnlyByName()
    {
        var (host, device, _, _, _) = linked();
        host.Run(CPLLCID.PRESET, (SOLNOTECTag.PRESET, "Sleep"));
        Assert.Equal("Sleep", host[CPLLCID.PRESET]);
        // Turbo is not among the presets, so the current preset Sleep is kept.
        host.Run(CPLLCID.PRESET, (SOLNOTECTag.PRESET, "Turbo"));
        Assert.Equal("Sleep", device.preset);
    }

    [Fact]
    public void DeviceModeSendsCommandsWithoutChangingState()
    {
        // In device mode each action becomes one command. The speed goes out as the step 3 as a
        // long, reverse as true, and the preset by its name. The device's own state stays off and
        // forward.
        var (host, device, hardware, _, _) = linked(isDevice: true);
        host.Run(CPLLCID.ON);
        host.Run(CPLLCID.SPEED, (SOLNOTECTag.SPEED, FanSpeed.Medium));
        host.Run(CPLLCID.REVERSE);
        host.Run(CPLLCID.PRESET, (SOLNOTECTag.PRESET, "Breeze"));
        host.Run(CPLLCID.OFF);
        Assert.Equal(new[] { "setOn", "setFanSpeed", "setFanDirection", "setFanPreset", "setOff" }, hardware.Commands.Select(c => c.Command));
        Assert.Equal(new object[] { 3L, true, "Breeze" }, hardware.Commands.Skip(1).Take(3).Select(c => c.Args[0]));
        Assert.False(device.isOn);
        Assert.False(device.isReverse);
    }

    [Fact]
    public void CommandsAreIgnoredWhileUnlicensedOrUnavailable()
    {
        // Unlicensed, no command is sent and no state change is reported.
        var (host, device, hardware, states, _) = linked(isDevice: true, licensed: false);
        host.Run(CPLLCID.ON);
        host.Run(CPLLCID.SPEED, (SOLNOTECTag.SPEED, FanSpeed.High));
        Assert.Empty(hardware.Commands);
        Assert.Empty(states);

        var (available, availableDevice, availableHardware, _, adapter) = linked(isDevice: true);
        // The device is marked unavailable and published by Update; after that, REVERSE sends
        // nothing.
        availableDevice.isAvailable = false;
        adapter.Update();
        available.Run(CPLLCID.REVERSE);
        Assert.Equal(false, available[CPLLCID.AVAILABLE]);
        Assert.Empty(availableHardware.Commands);
    }
}
