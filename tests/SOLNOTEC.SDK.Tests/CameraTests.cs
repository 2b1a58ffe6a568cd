/*
 * Tests of the camera adapter. Each test builds a device with every feature on and a Hardware
 * recorder bound to its command hook, links an adapter to a fresh Host, then drives actions
 * through the host. It checks two things: what the hardware was sent, and what the host was told.
 * Polling is stopped after linking, so later publishes come only from the tests' own Update calls.
 * The tests cover stream publishing, held, stepped and pulsed moves, clamping and relative levels,
 * switches, and presets, including an unlicensed owner that sends nothing.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;

public class CameraTests
{
    /// <summary>
    /// Every test gets the same fully featured device with one stream; only stepping and licensing
    /// vary, and both default to the common case.
    /// </summary>
    private static (Host host, SOLNOTECCameraDevice device, Hardware hardware, CPLLCSDKDeviceCamera adapter) linked(bool hasStep = false, bool licensed = true)
    {
        var host = new Host(licensed);
        var device = new SOLNOTECCameraDevice
        {
            Name = "Porch", hasPanTilt = true, hasStep = hasStep, hasOrientation = true, hasZoom = true, hasZoomLevel = true,
            hasFocusLevel = true, hasAutoFocus = true, hasBrightness = true, hasAutoBrightness = true, hasPrivacy = true, hasPower = true,
            presets = 6, hasPresetSave = true,
            pan = new SOLNOTECRange(-170, 170, 1), tilt = new SOLNOTECRange(-30, 90, 1), zoom = new SOLNOTECRange(0, 10, 1),
            focus = new SOLNOTECRange(0, 200, 5), brightness = new SOLNOTECRange(0, 200, 5),
            streams =
            {
                new SOLNOTECCameraStream
                {
                    id = "main", name = "Main", url = "rtsp://camera/main", protocol = "rtsp", isActive = true, hasAudio = true,
                    bitrate = 4000, audioEncoding = "aac", videoEncoding = "H264", width = 1920, height = 1080, frameRate = 30,
                },
            },
        };
        // From here on, each command the adapter sends through the device's command hook is
        // recorded, so assertions see only traffic after setup.
        var hardware = new Hardware(device);
        var adapter = new CPLLCSDKDeviceCamera(host.Owner, device);
        adapter.Link();
        // Without this, a poll could publish between actions, and the Published counts and
        // property values below would depend on timing.
        host.Owner.stopPolling();
        return (host, device, hardware, adapter);
    }

    [Fact]
    public void StreamsArePublishedAsNodesConnectorsAndEncodersOnlyWhenTheyChange()
    {
        var (host, device, _, adapter) = linked();
        var nodes = (IDictionary<string, MediaDeviceNode>)host["AvNodes"];
        // The single stream has hasAudio set, so its node carries Audio after Video.
        Assert.Equal(new[] { MediaDeviceContentAttribute.Video, MediaDeviceContentAttribute.Audio }, nodes["solnotec-av-node"].ContentAttributes);
        var connector = ((IDictionary<string, MediaDeviceConnector>)host["AvConnectors"])["main"];
        Assert.Equal(("Main", "solnotec-av-node", MediaDeviceConnectorType.Stream, "rtsp"), (connector.Name, connector.NodeId, connector.Type, connector.Protocols.Single()));
        var encoder = ((IDictionary<string, MediaStreamEncoder>)host["AvStreamEncoders"])["main"];
        Assert.Equal(new MediaStreamEncoder(true, true, "rtsp://camera/main", 4000, true, MediaStreamEncoding.Aac, MediaStreamEncoding.H264, new MediaStreamVideoData(1920, 1080, 30)), encoder);
        Assert.Contains("mediaDevice:Node", host.Owner.TypeDefinitions.Keys);

        // Link already published the node once, and an Update with unchanged streams adds no
        // batch, so the count stays at 1.
        adapter.Update();
        Assert.Equal(1, host.Published("AvNodes"));
        // Deactivating the stream is a real change, so the next Update publishes the node again
        // and the encoder now reports video off.
        device.streams[0].isActive = false;
        adapter.Update();
        Assert.Equal(2, host.Published("AvNodes"));
        Assert.False(((IDictionary<string, MediaStreamEncoder>)host["AvStreamEncoders"])["main"].videoStatus);
    }

    [Fact]
    public void HeldMoveIsSentAtOnceAndEvery250msUntilStop()
    {
        var (host, _, hardware, _) = linked();
        // Start sends setMove at once, carrying the direction and the speed 0.3 twice.
        host.Run("PanLeft", ("command", CommandFunction.Start), ("speed", 0.3));
        Assert.Equal(("setMove", SOLNOTECCameraMove.left, 0.3, 0.3), (hardware.Last.Command, hardware.Last.Args[0], hardware.Last.Args[1], hardware.Last.Args[2]));
        // The move keeps being resent while held; three sends within the wait proves it repeats
        // rather than firing once.
        Assert.True(Host.WaitFor(() => hardware.Count("setMove") >= 3));
        host.Run("PanLeft", ("command", CommandFunction.Stop));
        // The pause lets a tick already in flight land; after that, 600 ms spans more than two 250
        // ms periods with no new setMove.
        Thread.Sleep(100);
        var sent = hardware.Count("setMove");
        Thread.Sleep(600);
        Assert.Equal(sent, hardware.Count("setMove"));

        // The command is given as the string Pulse rather than the enum, and still yields a single
        // setMoveStop in the down direction.
        host.Run("TiltDown", ("command", "Pulse"));
        Assert.Equal(("setMoveStop", SOLNOTECCameraMove.down), (hardware.Last.Command, hardware.Last.Args[0]));
    }

    [Fact]
    public void SteppingDeviceIsSteppedOnce()
    {
        var (host, _, hardware, _) = linked(hasStep: true);
        // With hasStep, Start sends one setStep and nothing follows within 400 ms, unlike the
        // repeating setMove of a non-stepping device.
        host.Run("ZoomIn", ("command", CommandFunction.Start), ("speed", 0.5));
        Thread.Sleep(400);
        Assert.Equal(new[] { "setStep" }, hardware.Commands.Select(c => c.Command));
        Assert.Equal(SOLNOTECCameraMove.zoomIn, hardware.Last.Args[0]);
    }

    [Fact]
    public void OrientationAndZoomAreClampedAndLevelsAreRelative()
    {
        var (host, device, hardware, _) = linked();
        // The pan of 200 clamps to the range maximum 170, and the tilt of -50 to the minimum -30.
        // The last two arguments sent are 0.5 and 0.5.
        host.Run("Orientation", ("pan", 200.0), ("tilt", -50.0));
        Assert.Equal(new object[] { 170d, -30d, 0.5, 0.5 }, hardware.Last.Args);
        Assert.Equal((170d, -30d), (host["Pan"], host["Tilt"]));

        // A zoom of 12 is clamped to the range maximum of 10 before it is sent and published.
        host.Run("Zoom", ("value", 12.0));
        Assert.Equal(10d, hardware.Last.Args[0]);
        Assert.Equal(10d, host["Zoom"]);

        // A relative 0.25 on the focus range 0..200 gives 0.25 * 200 = 50. The Focus range is
        // published with the relative step 5 / 200 = 0.025.
        host.Run("FocusRelative", ("value", 0.25));
        Assert.Equal(("setFocus", 50d), (hardware.Last.Command, hardware.Last.Args[0]));
        Assert.Equal(0.25, host["FocusRelative"]);
        Assert.Equal(0.025, ((Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValueRelativeRange)host["Focus"]).Step);

        // Brightness is relative as well: 1.5 is clamped to 1, which sets the device to its
        // maximum of 200.
        host.Run("Brightness", ("value", 1.5));
        Assert.Equal(200d, device.brightness.value);
        Assert.Equal(1d, host["Brightness"]);
    }

    [Fact]
    public void SwitchesReachTheDeviceAndArePublishedByTheNextUpdate()
    {
        // The switch actions only send commands; their values reach the host when Update reads the
        // device.
        var (host, device, hardware, adapter) = linked();
        host.Run("AutoFocusOn");
        host.Run("AutoBrightnessOn");
        host.Run("PrivacyOn");
        host.Run("PowerOn");
        adapter.Update();
        Assert.Equal((true, true, true, DevicePowerState.On), (host["AutoFocus"], host["AutoBrightness"], host["Privacy"], host["Power"]));
        // With power On, the toggle sends false.
        host.Run("PowerToggle");
        host.Run("PrivacyOff");
        adapter.Update();
        Assert.Equal((false, DevicePowerState.Off), (host["Privacy"], host["Power"]));
        // While the device is powering off, the toggle sends true, so poweringOff counts as off.
        // The full argument list shows the order: four ons, toggle off, privacy off, toggle on.
        device.power = SOLNOTECPowerState.poweringOff;
        host.Run("PowerToggle");
        Assert.Equal(new object[] { true, true, true, true, false, false, true }, hardware.Commands.Select(c => c.Args[0]));
    }

    [Fact]
    public void PresetsAreRecalledAndSavedOnlyInRangeAndNothingIsSentWhileUnlicensed()
    {
        var (host, _, hardware, _) = linked();
        // Preset 7 lies beyond the six presets and is dropped. Saving slot 2 returns its label,
        // while slot 0 is rejected as Invalid with the allowed range 1-6.
        host.Run("PresetRecall", ("presetString", "3"));
        host.Run("PresetRecall", ("presetString", "7"));
        Assert.Equal(new SceneControllerSceneSaveResult("Preset 2", null, null), host.Run("PresetSaveAs", ("presetString", "2")));
        Assert.Equal(new SceneControllerSceneSaveResult("0", SceneControllerSaveError.Invalid, "1-6"), host.Run("PresetSaveAs", ("presetString", "0")));
        Assert.Equal(new[] { ("setPresetRecall", (object)3), ("setPresetSave", 2) }, hardware.Commands.Select(c => (c.Command, c.Args[0])));

        // The unlicensed owner answers the save with Denied, and none of the recall, move, pulse
        // or switch actions reach the hardware.
        var (unlicensed, _, unlicensedHardware, _) = linked(licensed: false);
        Assert.Equal(SceneControllerSaveError.Denied, ((SceneControllerSceneSaveResult)unlicensed.Run("PresetSaveAs", ("presetString", "2"))).Error);
        unlicensed.Run("PresetRecall", ("presetString", "2"));
        unlicensed.Run("PanLeft", ("command", CommandFunction.Start), ("speed", 0.3));
        unlicensed.Run("PanLeft", ("command", CommandFunction.Pulse));
        unlicensed.Run("PrivacyOn");
        Assert.Empty(unlicensedHardware.Commands);
    }
}
