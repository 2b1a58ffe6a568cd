/*
 * Drives a lock adapter through a test host and checks what reaches the device and what gets
 * published. The shared helper builds a lock with every optional feature on, clamping ranges for
 * delay, PIN attempts and volume, and one user. It then links the adapter, and its hardware fake
 * flips isOn on lock and unlock so later syncs see the new state. The tests cover remote lock
 * events, the testing prompt, clamped settings, moving and jammed states, and commands being
 * refused when unlicensed or unavailable.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;

public class LockTests
{
    private static (Host host, SOLNOTECLockDevice device, Hardware hardware, CPLLCSDKDeviceLock adapter) linked(bool licensed = true)
    {
        var host = new Host(licensed);
        var device = new SOLNOTECLockDevice
        {
            Name = "Front", hasTracking = true, hasDoorbell = true, hasOverride = true,
            hasAutoLock = true, hasPrivacyMode = true, hasPinCodes = true, hasVolume = true,
            autoLockDelay = new SOLNOTECRange(5, 60, 1, 10), wrongPinCodeLimit = new SOLNOTECRange(1, 10, 1, 3), volume = new SOLNOTECRange(0, 3, 1, 1),
            users = { new SOLNOTECLockUser { id = "user1", name = "Ann" } },
        };
        // The callback mimics the hardware so that a sync after a command reads the locked or
        // unlocked state.
        var hardware = new Hardware(device, (command, args) =>
        {
            if (command == "setLock") { device.isOn = true; }
            if (command == "setUnlock") { device.isOn = false; }
        });
        var adapter = new CPLLCSDKDeviceLock(host.Owner, device);
        adapter.establishProperties();
        adapter.Link();
        return (host, device, hardware, adapter);
    }

    [Fact]
    public void LockAndUnlockReachTheDeviceAndTheSyncPublishesStateAndRemoteEvent()
    {
        var (host, _, hardware, _) = linked();
        // Events are registered for the doorbell, for a forced or jammed unlock, and one per user
        // keyed by the user's id.
        Assert.Equal(new[] { E.doorbell, E.forcedJammedUnlock, "user1" }, host.Owner.Events.Keys);
        Assert.Equal(1, host.Definitions);
        Assert.Equal(new LockEvent(LockEventType.Unlocked), host[P.LockEvent]);

        Assert.Equal(LockErrorCode.None, host.Run(A.lockState));
        Assert.Equal(1, hardware.Count("setLock"));
        // The remote lock event is published asynchronously, so the test polls for it instead of
        // reading it at once.
        Assert.True(Host.WaitFor(() => Equals(host[P.LockEvent], new LockEvent(LockEventType.LockedRemotely))));
        Assert.Equal(LockState.Locked, host[P.LockState]);

        Assert.Equal(LockErrorCode.None, host.Run(A.unlockState));
        Assert.True(Host.WaitFor(() => Equals(host[P.LockEvent], new LockEvent(LockEventType.UnlockedRemotely))));
        Assert.Equal(LockState.Unlocked, host[P.LockState]);
    }

    [Fact]
    public void AppliedTestingPromptTurnsConsoleOutputOnBeforeTheDriverRuns()
    {
        var host = new Host();
        var console = new List<string>();
        var adapter = new CPLLCSDKDeviceLock(host.Owner, new SOLNOTECLockDevice { Name = "Back" }) { onConsole = console.Add };
        var testing = false;
        // The callback records isTesting when it runs, which shows the applied TESTING value is
        // already set by then.
        adapter.establishAttributes(values => testing = host.Owner.isTesting);
        // The settings group is registered first and the TESTING prompt after it.
        Assert.Equal(new[] { "Lock Settings", CPLLCID.TESTING }, host.Owner.ConfigurationController.Items);
        Assert.Empty(console);
        // Applying TESTING true writes nothing to the console at once. The single console line
        // checked below appears by the time Dispose returns.
        host.Apply((CPLLCID.TESTING, true));
        adapter.Dispose();
        Assert.True(testing);
        Assert.Single(console);
    }

    [Fact]
    public void PeriodicUpdateRepeatsNoLockEvent()
    {
        var (host, _, _, adapter) = linked();
        adapter.Update();
        adapter.Update();
        // Linking publishes the lock event once, and later Update calls with no state change leave
        // that count at 1.
        Assert.Equal(1, host.Published(P.LockEvent));
    }

    [Fact]
    public void SettingsActionsSendClampedValuesAndPublishThem()
    {
        var (host, device, hardware, _) = linked();
        Assert.Equal(LockErrorCode.None, host.Run(A.AutoLockEnabled, (D.on, true)));
        Assert.Equal(("setAutoLock", true), (hardware.Last.Command, hardware.Last.Args[0]));
        Assert.Equal(true, host[P.AutoLockEnabled]);

        // The delay range is 5 to 60, so 90 is clamped to 60 both in the command and in the
        // published value.
        host.Run(A.AutoLockDelay, (D.delay, 90L));
        Assert.Equal(("setAutoLockDelay", 60L), (hardware.Last.Command, hardware.Last.Args[0]));
        Assert.Equal(60L, host[P.AutoLockDelay]);

        host.Run(A.PrivacyModeEnabled, (D.on, true));
        Assert.Equal(true, host[P.PrivacyModeEnabled]);

        // The attempt limit range is 1 to 10, so 0 is raised to 1.
        host.Run(A.WrongPinCodeLimit, (D.attempts, 0L));
        Assert.Equal(("setWrongPinCodeLimit", 1L), (hardware.Last.Command, hardware.Last.Args[0]));
        Assert.Equal(1L, host[P.WrongPinCodeLimit]);

        // Volume is clamped to the 0 to 3 range, and the device range value itself becomes 3.
        host.Run(A.BeepVolume, (D.volume, 7L));
        Assert.Equal(3L, host[P.BeepVolume]);
        Assert.Equal(3d, device.volume.value);
    }

    [Fact]
    public void JammedAndMovingStatesArePublished()
    {
        var (host, device, _, adapter) = linked();
        device.isMoving = true;
        device.isOn = true;
        adapter.Update();
        Assert.Equal(LockState.Locking, host[P.LockState]);
        device.isOn = false;
        adapter.Update();
        Assert.Equal(LockState.Unlocking, host[P.LockState]);
        // Jammed takes priority over the moving direction once set.
        device.isJammed = true;
        adapter.Update();
        Assert.Equal(LockState.Jammed, host[P.LockState]);
    }

    [Fact]
    public void CommandsAreRefusedWhileUnlicensedOrUnavailable()
    {
        var (host, _, hardware, _) = linked(licensed: false);
        // Without a licence both lock and setting actions return Other, nothing is sent, and no
        // lock state is published.
        Assert.Equal(LockErrorCode.Other, host.Run(A.lockState));
        Assert.Equal(LockErrorCode.Other, host.Run(A.BeepVolume, (D.volume, 2L)));
        Assert.Empty(hardware.Commands);
        Assert.Equal(0, host.Published(P.LockState));

        var (licensed, device, licensedHardware, adapter) = linked();
        // An unavailable device publishes Manipulation false and refuses commands even with a
        // licence.
        device.isAvailable = false;
        adapter.Update();
        Assert.Equal(false, licensed[P.Manipulation]);
        Assert.Equal(LockErrorCode.Other, licensed.Run(A.unlockState));
        Assert.Empty(licensedHardware.Commands);
    }
}
