/*
 * Covers a shade adapter's open, close, timed-move, stop, tilt and polling behaviour against a
 * test host. The helper sets the owner's device-mode and feedback flags before building a cover,
 * so the adapter reads them when it acts. A positive transition gives equal open and close travel
 * times. The helper links the adapter and calls Dispose before returning, and the tests then drive
 * it through the host's named actions. onStateChanged appends to a list so the sequence of state
 * changes can be compared.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;

public class ShadeTests
{
    private static (Host host, SOLNOTECCoverDevice device, Hardware hardware, CPLLCSDKDeviceShade adapter, List<bool> states) linked(
        long transition = 0, bool isDevice = false, bool useOnlyFeedback = false, bool licensed = true)
    {
        var host = new Host(licensed);
        host.Owner.Settings.isDevice = isDevice;
        host.Owner.Settings.useOnlyFeedback = useOnlyFeedback;
        var device = new SOLNOTECCoverDevice
        {
            Name = "Blind", Category = SOLNOTECCoverCat.shade, hasOpenTilt = true, hasCloseTilt = true,
            hasTransition = transition > 0, transitionOpen = transition, transitionClose = transition,
        };
        var hardware = new Hardware(device);
        var states = new List<bool>();
        var adapter = new CPLLCSDKDeviceShade(host.Owner, device) { hasPosition = true, onStateChanged = states.Add };
        adapter.Link();
        adapter.Dispose();
        return (host, device, hardware, adapter, states);
    }

    [Fact]
    public void OpenAndCloseSettleAndPublishPositionFlagsAndStateChanges()
    {
        var (host, _, hardware, _, states) = linked();
        Assert.Equal(ShadeType.Shade, host["shadeType"]);
        Assert.Equal(0d, host["shadePosition"]);
        // A new shade starts fully closed at position 0.
        Assert.Equal(true, host["shadeClose"]);

        host.Run("Open");
        Assert.Equal(1d, host["shadePosition"]);
        Assert.Equal(true, host["shadeOpen"]);
        Assert.Equal(false, host["shadeClose"]);
        // Without a transition the move lands on position 1 at once and the movement state is Idle
        // again.
        Assert.Equal(ShadeMovementState.Idle, host["moveState"]);

        host.Run("Close");
        Assert.Equal(0d, host["shadePosition"]);
        Assert.Equal(new[] { true, false, true }, states);
        host.Run("TiltOpen");
        // Outside device mode, tilt actions send no command.
        Assert.Empty(hardware.Commands);
    }

    [Fact]
    public void TimedMovePublishesTransitionAndSettlesOnTarget()
    {
        var (host, device, _, _, states) = linked(transition: 400);
        host.Run("moveToPosition", ("position", 0.5));
        Assert.Equal(ShadeMovementState.Opening, host["moveState"]);
        // Moving from 0 to 0.5 with a 400 full-travel time covers half the span, so the published
        // transition is to 0.5 over 200.
        Assert.Equal(new LevelTransition(0.5, 200, 0), host["positionTransition"]);
        Assert.True(Host.WaitFor(() => Equals(host["moveState"], ShadeMovementState.Idle)));
        Assert.Equal(0.5, host["shadePosition"]);
        // Once settled, the transition is cleared to null and the last direction is recorded as
        // Open.
        Assert.Null(host["positionTransition"]);
        Assert.Equal(ShadePositionLastMovementDirection.Open, host["movementLastDirection"]);
        Assert.Equal(SOLNOTECMoveState.stopped, device.state);
        Assert.Equal(new[] { true }, states);
    }

    [Fact]
    public void StopFreezesATimedMoveWhereItIs()
    {
        var (host, device, _, _, _) = linked(transition: 1000);
        host.Run("Open");
        Thread.Sleep(300);
        host.Run("Stop");
        // Stopping about 300 into a 1000 travel leaves the position strictly between the ends, and
        // the state returns to Idle.
        var stopped = (double)host["shadePosition"];
        Assert.InRange(stopped, 0.1, 0.9);
        Assert.Equal(ShadeMovementState.Idle, host["moveState"]);
        Thread.Sleep(900);
        // The position read after another 900 still equals the stopped value, so no timer keeps
        // moving the shade.
        Assert.Equal(stopped, device.position);
    }

    [Fact]
    public void DeviceModeSendsCommandsAndSimulatesOnlyWithoutFeedback()
    {
        var (host, device, hardware, _, _) = linked(isDevice: true);
        host.Run("Open");
        host.Run("moveToPosition", ("position", 0.3));
        host.Run("Close");
        host.Run("TiltOpen");
        host.Run("TiltClose");
        host.Run("TiltStop");
        // In device mode each action maps to one device command. TiltStop sends setStop, and
        // moveToPosition passes the target as its argument.
        Assert.Equal(new[] { "setOpen", "setPosition", "setClose", "setTiltOpen", "setTiltClose", "setStop" }, hardware.Commands.Select(c => c.Command));
        Assert.Equal(0.3, hardware.Commands[1].Args[0]);
        // In device mode the local position is not advanced by these commands and stays at 0.
        Assert.Equal(0d, device.position);

        var (feedback, feedbackDevice, feedbackHardware, _, _) = linked(isDevice: true, useOnlyFeedback: true);
        feedback.Run("Open");
        Assert.Equal(1, feedbackHardware.Count("setOpen"));
        // With feedback only, the open command is sent but neither the device position nor the
        // published position changes until feedback arrives.
        Assert.Equal(0d, feedbackDevice.position);
        Assert.Equal(0d, feedback["shadePosition"]);
    }

    [Fact]
    public void PollingAttributeSetsThePollInterval()
    {
        var host = new Host();
        var device = new SOLNOTECCoverDevice { Name = "Blind", hasPolling = true };
        var adapter = new CPLLCSDKDeviceShade(host.Owner, device);
        var applied = false;
        adapter.establishAttributes(values => applied = true);
        // The polling prompt is registered only when the device has polling.
        Assert.Contains(CPLLCID.POLLING, host.Owner.ConfigurationController.Items);
        host.Apply((CPLLCID.POLLING, 1L));
        Assert.True(applied);

        var polls = 0;
        host.Owner.onPoll += () => polls++;
        adapter.Link();
        // Polling starts on Link, so the test waits up to 2500 for the first poll.
        Assert.True(Host.WaitFor(() => polls > 0, 2500));
        adapter.Dispose();

        var withoutPolling = new Host();
        new CPLLCSDKDeviceShade(withoutPolling.Owner, new SOLNOTECCoverDevice()).establishAttributes(values => { });
        // A device without polling registers no attributes, so no configuration controller is
        // created.
        Assert.Null(withoutPolling.Owner.ConfigurationController);
    }

    [Fact]
    public void NothingMovesOrIsPublishedWithoutLicenceOrAvailability()
    {
        var (host, device, hardware, _, _) = linked(isDevice: true, licensed: false);
        host.Run("Open");
        Assert.Empty(hardware.Commands);
        // Without a licence, Open sends nothing and moveState is never published.
        Assert.Null(host["moveState"]);

        var (licensed, _, licensedHardware, adapter, _) = linked(isDevice: true);
        // Losing the licence after linking also blocks later commands.
        adapter.licenseStateChanged(false);
        licensed.Run("Open");
        Assert.Empty(licensedHardware.Commands);
    }
}
