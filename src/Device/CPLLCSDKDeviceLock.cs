/*
 * Connects a lock device object to an owner entity. It creates the lock's properties, actions and
 * events on the owner, sends action calls to the device's setters, and copies device state back
 * into the owner's properties. Link registers actions and events, raises a definition change and
 * then runs Update. Update turns the device's available, jammed, moving and on flags into a
 * LockState and calls syncStatus, which posts lock events. Lock and unlock commands set wasBeaming
 * and start a short timer that calls Update, so the settled state is reported as a "remotely"
 * event. Update, syncDevice and the handlers write to property entries that establishProperties
 * creates.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Crestron.SimplSharp;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.Support;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Holds one device and one owner given at construction. All feature-dependent members check
    /// the device's has* flags, so unsupported features get no property, action or sync.
    /// </summary>
    public class CPLLCSDKDeviceLock : ICPLLCDevice
    {
        private const string tag = "Lock";
        private Action<string> consoleHandler;
        /// <summary>
        /// When Owner is null the `?? true` leaves the handler returned. When Owner exists but
        /// isTesting is false, callers get null and every `onConsole?.Invoke` does nothing.
        /// </summary>
        public Action<string> onConsole { 
            get {
                if (!(Owner?.isTesting ?? true)) { return null; }
                return consoleHandler;
            }
            set { consoleHandler = value; }
        }
        #region Variables
        public Action<string, Exception> onException;
        public Action<bool> onStateChanged;
        public Action<bool> onMoving;
        internal SOLNOTECLockDevice Device { get; set; }
        internal ICPLLCOwner Owner { get; set; }
        internal CPLLCSDKDeviceSettings Settings { get; set; }
        /// <summary>
        /// At most one delayed Update is pending; queueSync disposes the old timer before it
        /// creates a new one.
        /// </summary>
        private SOLNOTECTimer syncTimer { get; set; }
        /// <summary>
        /// Set by queueSync and read then cleared by syncStatus. It tells the next settled status
        /// that the change came from a command here.
        /// </summary>
        private bool wasBeaming { get; set; }
        /// <summary>
        /// Null until the first settled sync. Comparing a bool with null gives false, so the first
        /// sync with tracking always posts an event.
        /// </summary>
        private bool? lastLocked { get; set; }
        #endregion

        #region Constructors/Destructors
        public CPLLCSDKDeviceLock(ICPLLCOwner owner,SOLNOTECLockDevice device) {
            Owner = owner;
            Settings = owner.Settings;
            Device = device;
            // Clears hasUi on the settings object read from the owner.
            Settings.hasUi = false;
        }
        #endregion
        #region Functions
        /// <summary>
        /// Each lock or unlock call restarts the 250-tick wait, so quick repeated commands lead to
        /// a single Update after the last one.
        /// </summary>
        private void queueSync() {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Queueing Status syncronization (Ticks: {250}).");
            // The flag is set before the timer starts so the next status sync reports the "remotely"
            // variant of the lock event, even when the lock state did not change.
            wasBeaming = true;
            syncTimer?.Dispose();
            syncTimer = new SOLNOTECTimer(Update, 250, false, true);
        }
        /// <summary>
        /// Posts a LockEvent only when the settled state differs from the last one reported, or
        /// when a command was sent since the last sync. Otherwise repeated polls would post the
        /// same event again and again.
        /// </summary>
        private void syncStatus(bool locked) {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Status syncronization requested [locked={locked}, last={lastLocked}, beaming={wasBeaming}].");
            // The flag is cleared before the tracking check. Without tracking it is still used up
            // and does not carry over.
            var didBeaming = wasBeaming;
            wasBeaming = false;
            if (!Device.hasTracking) { return; }
            if (!didBeaming && locked == lastLocked) { return; }
            lastLocked = locked;
            // Example: with locked=true and didBeaming=true the event is LockedRemotely; with
            // locked=false and didBeaming=false it is Unlocked.
            var eventType = (locked) ? 
                (didBeaming) ? LockEventType.LockedRemotely : LockEventType.Locked :
                (didBeaming) ? LockEventType.UnlockedRemotely : LockEventType.Unlocked;
            Owner.Properties[P.LockEvent].Value = new LockEvent(eventType);
        }
        /// <summary>
        /// Both the license and the Manipulation property must be true. Update sets Manipulation
        /// from device availability, and licenseStateChanged sets it from the license state.
        /// </summary>
        private bool canManipulate() {
            return Owner.isLicensed && (bool)Owner.Properties[P.Manipulation].Value;
        }
        /// <summary>
        /// Converts the device range to the entity range type, raising any step below 1 to 1. For
        /// example, min 0, max 10, step 0 becomes 0..10 step 1.
        /// </summary>
        private static DriverEntityValueRange toRange(SOLNOTECRange range) {
            return new DriverEntityValueRange((long)range.min, (long)range.max, (long)Math.Max(1, range.step));
        }
        /// <summary>
        /// Limits a requested value to the device range. With min 0 and max 100, 150 becomes 100
        /// and -5 becomes 0.
        /// </summary>
        private static long clamp(long v, SOLNOTECRange r) {
            return (long)Math.Max(r.min, Math.Min(r.max, v));
        }
        /// <summary>
        /// Copies the device's current settings into the matching properties, but only for the
        /// features the device has. This keeps those properties aligned after each action and on
        /// each Update.
        /// </summary>
        private void syncDevice() {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Syncronizing device. [autoLockEnabled={Device.autoLockEnabled} ({Device.autoLockDelay.value}secs), privacyModeEnabled={Device.privacyModeEnabled}, pinCodesEnabled=[Supported, attempts = {Device.wrongPinCodeLimit.value} before lockout], volume={Device.volume.value}]");
            if (Device.hasAutoLock) {
                Owner.Properties[P.AutoLockEnabled].Value = Device.autoLockEnabled;
                Owner.Properties[P.AutoLockDelay].Value = (long)Device.autoLockDelay.value;
            }
            if (Device.hasPrivacyMode) {
                Owner.Properties[P.PrivacyModeEnabled].Value = Device.privacyModeEnabled;
            }
            if (Device.hasPinCodes) {
                Owner.Properties[P.WrongPinCodeLimit].Value = (long)Device.wrongPinCodeLimit.value;
            }
            if (Device.hasVolume) {
                Owner.Properties[P.BeepVolume].Value = (long)Device.volume.value;
            }
        }
        /// <summary>
        /// The order matters: actions and events are registered first, then the definition change
        /// is raised so the new definition is published, then Update fills in the current state. An
        /// exception is passed to onException and not rethrown.
        /// </summary>
        public void Link() {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Linking device [testing={Settings.isTesting}].");
            try {
                establishActions();
                establishEvents();
                Owner.Entity.RaiseDefinitionChangedEvent();
                Update();
            } catch (Exception e) {
                onException?.Invoke("[" + Device.Name + "] Exception during linking.", e);
            }
        }
        #endregion
        /// <summary>
        /// This value is replaced by device availability on the next licensed Update.
        /// </summary>
        public void licenseStateChanged(bool state) {
            Owner.Properties[P.Manipulation].Value = state;
        }
        public void Dispose()
        {
            // Stops any pending delayed Update so the timer does not call back after disposal.
            onConsole?.Invoke("[" + Device.Name + "] Disposing target.");
            syncTimer?.Dispose();
        }
        #region Attributes
        /// <summary>
        /// Adds a "Lock Settings" step with the standard prompts between beginExtension and
        /// endExtension. The given apply function goes to endExtension.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func) {
            try {
                onConsole?.Invoke($"[{tag}] [{Device.Name}] Establishing target attributes [testing={Owner.isTesting}, model=[{Device.Model}], deviceId={Device.ID}, device={Owner}]");
                Owner.beginExtension(false, false);
                Owner.Configuration.addStep("Lock Settings");
                Owner.standardPromptsExtension();
                Owner.endExtension(func);
            } catch (Exception e) {
                onException?.Invoke("[" + Device.Name + "] Exception establishing target attributes.", e);
            }
        }
        public void RetrieveAttributes() { }
        #endregion

        #region Properties
        /// <summary>
        /// Manipulation and Availability start true. LockState has no value until the first Update
        /// sets it.
        /// </summary>
        public void establishProperties()
        {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Establishing target properties [device={Owner}].");
            Owner.Properties[P.Manipulation] = new SOLNOTECProperty<bool>(Owner, P.Manipulation) {
                Value = true,
            };
            Owner.Properties[P.Availability] = new SOLNOTECProperty<bool>(Owner, P.Availability) {
                Value = true,
            };
            Owner.Properties[P.LockState] = new SOLNOTECProperty<LockState?>(Owner, P.LockState);
            if (Device.hasAutoLock) {
                Owner.Properties[P.AutoLockEnabled] = new SOLNOTECProperty<bool>(Owner, P.AutoLockEnabled);
            }
            if (Device.hasPrivacyMode) {
                Owner.Properties[P.PrivacyModeEnabled] = new SOLNOTECProperty<bool>(Owner, P.PrivacyModeEnabled);
            }
            // By default the event subscription covers all four lock event types that syncStatus
            // can post.
            if (Device.hasTracking) {
                Owner.Properties[P.LockEvent] = new SOLNOTECProperty<LockEvent>(Owner, P.LockEvent);
                Owner.Properties[P.LockEventSubscription] = new SOLNOTECProperty<ICollection<LockEventType>>(Owner, P.LockEventSubscription) {
                    Value = new List <LockEventType> () { LockEventType.Locked,LockEventType.LockedRemotely,LockEventType.Unlocked,LockEventType.UnlockedRemotely }
                };
            }
            // Each range description is created and filled before the value property that names it
            // as its third argument. The same pattern is used for pin codes and volume.
            if (Device.hasAutoLock) {
                Owner.Properties[P.AutoLockDelayDescription] = new SOLNOTECProperty<DriverEntityValueRange>(Owner, P.AutoLockDelayDescription);
                Owner.Properties[P.AutoLockDelayDescription].Value = toRange(Device.autoLockDelay);
                Owner.Properties[P.AutoLockDelay] = new SOLNOTECProperty<long>(Owner, P.AutoLockDelay, P.AutoLockDelayDescription);
            }
            if (Device.hasPinCodes) {
                // Starts false, and no action in this class changes it.
                Owner.Properties[P.WrongPinCodeLimitEnabled] = new SOLNOTECProperty<bool>(Owner, P.WrongPinCodeLimitEnabled) {
                    Value = false,
                };
                Owner.Properties[P.WrongPinCodeLimitDescription] = new SOLNOTECProperty<DriverEntityValueRange>(Owner, P.WrongPinCodeLimitDescription);
                Owner.Properties[P.WrongPinCodeLimitDescription].Value = toRange(Device.wrongPinCodeLimit);
                Owner.Properties[P.WrongPinCodeLimit] = new SOLNOTECProperty<long>(Owner, P.WrongPinCodeLimit, P.WrongPinCodeLimitDescription);
            }
            if (Device.hasVolume) {
                Owner.Properties[P.BeepVolumeDescription] = new SOLNOTECProperty<DriverEntityValueRange>(Owner, P.BeepVolumeDescription);
                Owner.Properties[P.BeepVolumeDescription].Value = toRange(Device.volume);
                Owner.Properties[P.BeepVolume] = new SOLNOTECProperty<long>(Owner, P.BeepVolume, P.BeepVolumeDescription);
            }
        }
        #endregion
        #region Actions
        /// <summary>
        /// The check covers only the lock action. Once it exists, the whole method returns early,
        /// so a second Link does not register any action again.
        /// </summary>
        public void establishActions() {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Establishing target actions [device={Owner}].");
            if (Owner.Actions.ContainsKey(A.lockState)) { return; }

            Owner.Actions[A.lockState] = new SOLNOTECAction(Owner, A.lockState);
            // Only the lock and unlock actions get the console and exception handlers. The raw
            // handler is used here, so the testing check in onConsole does not apply to it.
            Owner.Actions[A.lockState].onConsole += consoleHandler;
            Owner.Actions[A.lockState].onException += onException;
            Owner.Actions[A.lockState].AddReturn<LockErrorCode>();
            Owner.Actions[A.lockState].Create();
            // The handler is attached after Create, the same as for every action below.
            Owner.Actions[A.lockState].onExecuted += lockAction;

            Owner.Actions[A.unlockState] = new SOLNOTECAction(Owner, A.unlockState);
            Owner.Actions[A.unlockState].onConsole += consoleHandler;
            Owner.Actions[A.unlockState].onException += onException;
            Owner.Actions[A.unlockState].AddReturn<LockErrorCode>();
            Owner.Actions[A.unlockState].Create();
            Owner.Actions[A.unlockState].onExecuted += unlockAction;

            if (Device.hasAutoLock) {
                Owner.Actions[A.AutoLockEnabled] = new SOLNOTECAction(Owner, A.AutoLockEnabled);
                Owner.Actions[A.AutoLockEnabled].AddParameter<bool>(D.on);
                Owner.Actions[A.AutoLockEnabled].AddReturn<LockErrorCode>();
                Owner.Actions[A.AutoLockEnabled].Create();
                Owner.Actions[A.AutoLockEnabled].onExecuted += autoLockAction;

                Owner.Actions[A.AutoLockDelay] = new SOLNOTECAction(Owner, A.AutoLockDelay);
                // The delay parameter points to the auto-lock range description and is given in
                // seconds.
                Owner.Actions[A.AutoLockDelay].AddParameter<long>(D.delay, P.AutoLockDelayDescription, null, null, false, false, "seconds", null);
                Owner.Actions[A.AutoLockDelay].AddReturn<LockErrorCode>();
                Owner.Actions[A.AutoLockDelay].Create();
                Owner.Actions[A.AutoLockDelay].onExecuted += autoLockDelayAction;
            }
            if (Device.hasPrivacyMode) {
                Owner.Actions[A.PrivacyModeEnabled] = new SOLNOTECAction(Owner, A.PrivacyModeEnabled);
                Owner.Actions[A.PrivacyModeEnabled].AddParameter<bool>(D.on);
                Owner.Actions[A.PrivacyModeEnabled].AddReturn<LockErrorCode>();
                Owner.Actions[A.PrivacyModeEnabled].Create();
                Owner.Actions[A.PrivacyModeEnabled].onExecuted += privacyModeAction;
            }
            if (Device.hasPinCodes) {
                Owner.Actions[A.WrongPinCodeLimit] = new SOLNOTECAction(Owner, A.WrongPinCodeLimit);
                Owner.Actions[A.WrongPinCodeLimit].AddParameter<long>(D.attempts, P.WrongPinCodeLimitDescription);
                Owner.Actions[A.WrongPinCodeLimit].AddReturn<LockErrorCode>();
                Owner.Actions[A.WrongPinCodeLimit].Create();
                Owner.Actions[A.WrongPinCodeLimit].onExecuted += wrongPinCodeLimitAction;
            }
            if (Device.hasVolume) {
                Owner.Actions[A.BeepVolume] = new SOLNOTECAction(Owner, A.BeepVolume);
                Owner.Actions[A.BeepVolume].AddParameter<long>(D.volume, P.BeepVolumeDescription);
                Owner.Actions[A.BeepVolume].AddReturn<LockErrorCode>();
                Owner.Actions[A.BeepVolume].Create();
                Owner.Actions[A.BeepVolume].onExecuted += volumeAction;
            }
        }
        private void lockingChanged(bool on) {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Action received with [isOn={Device.isOn}; isMoving={Device.isMoving}; values.On={on}; isLicensed={Owner.isLicensed}].");
            Device.isOn = on;
            Owner.Properties[P.LockState].Value = (Device.isOn) ? LockState.Locked : LockState.Unlocked;
            onConsole?.Invoke($"Callback for setting Locking [{Device.isOn}] with return [{Owner.Properties[P.LockState].Value}].");
        }
        /// <summary>
        /// Each event is removed before it is added again, so repeated Link calls replace events
        /// instead of adding copies. There is one event per user, keyed by the user's id and
        /// labeled with the user's name.
        /// </summary>
        public void establishEvents() {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Establishing lock events [device={Owner}, users={Device.users.Count}].");
            if (Device.hasDoorbell) {
                SOLNOTECEvent.Remove(Owner, E.doorbell);
                Owner.Events[E.doorbell] = new SOLNOTECEvent(Owner, E.doorbell, "Doorbell", true);
            }
            if (Device.hasOverride) {
                SOLNOTECEvent.Remove(Owner, E.forcedJammedUnlock);
                Owner.Events[E.forcedJammedUnlock] = new SOLNOTECEvent(Owner, E.forcedJammedUnlock, "Override", true);
            }
            foreach (var user in Device.users) {
                SOLNOTECEvent.Remove(Owner, user.id);
                Owner.Events[user.id] = new SOLNOTECEvent(Owner, user.id, user.name, true);
            }
        }
        /// <summary>
        /// Starts the owner's polling. Any exception is passed to onException.
        /// </summary>
        public void handleInitialization() {
            try {
                onConsole?.Invoke("[" + Device.Name + "] Handling initialization.");
                Owner.startPolling();
            } catch (Exception e) {
                onException?.Invoke("[" + Device.Name + "] Handling initialization.", e);
            }
        }
        /// <summary>
        /// This lowercase poll method only logs. The state mapping is done in Update.
        /// </summary>
        public void update() {
            try {
                onConsole?.Invoke($"[{tag}] [{Device.Name}] Performing poll [isOnline = true; isAvailable = true; isOn = {Device.isOn}].");

            } catch (Exception e) {
                onException?.Invoke("[" + Device.Name + "] Exception during polling.", e);
            }
        }
        /// <summary>
        /// The checks run in priority order: license, availability, settings sync, jammed, moving,
        /// settled. A jammed device returns before syncStatus, so no lock event is posted and
        /// wasBeaming stays set.
        /// </summary>
        public void Update() {
            onConsole?.Invoke($"[{tag}] [{Device.Name}] Cycling lock [Name = {Device.Name}, isLicensed = {Owner.isLicensed}, isOn = {Device.isOn}, isMoving = {Device.isMoving}, isAvailable = { Device.isAvailable }, isJammed = { Device.isJammed}].");
            if (!Owner.isLicensed) { return; }
            try {
                // Manipulation follows availability, so commands fail with Other while
                // the device is unavailable.
                Owner.Properties[P.Manipulation].Value = Device.isAvailable;
                // While the device is unavailable, the settings and LockState keep their last
                // values.
                if (!Device.isAvailable) { return; }
                syncDevice();
                if (Device.isJammed) {
                    Owner.Properties[P.LockState].Value = LockState.Jammed;
                    return;
                }
                // While the device is moving, isOn gives the direction. syncStatus is not called,
                // so a pending wasBeaming waits for a later settled Update.
                if (Device.isMoving) {
                    if (Device.isOn) {
                        Owner.Properties[P.LockState].Value = LockState.Locking;
                    } else {
                        Owner.Properties[P.LockState].Value = LockState.Unlocking;
                    }
                } else {
                    // Example: after lockAction, the timer calls Update with isOn true and the
                    // device not moving. LockState becomes Locked, and syncStatus(true) with the
                    // flag set posts LockedRemotely.
                    if (Device.isOn) {
                        Owner.Properties[P.LockState].Value = LockState.Locked;
                        syncStatus(true);
                    } else {
                        Owner.Properties[P.LockState].Value = LockState.Unlocked;
                        syncStatus(false);
                    }
                }

            } catch (Exception e) {
                onException?.Invoke("[" + Device.Name + "] Exception during cycling.", e);
            }
        }
        /// <summary>
        /// The return code is set before the check, so a refused call answers Other and leaves the
        /// device unchanged.
        /// </summary>
        private void lockAction(string id, IDictionary<string, DriverEntityValue> parameters) {
            onConsole?.Invoke("[" + Device.Name + "] Action 'lock' called.");
            Owner.Actions[A.lockState].returnedValue = (canManipulate() ? LockErrorCode.None : LockErrorCode.Other);
            if (!canManipulate()) { return; }
            Device.setLock();
            // The delayed sync lets the device finish before the new state and its "remotely"
            // event are reported.
            queueSync();
        }
        private void unlockAction(string id, IDictionary<string, DriverEntityValue> parameters) {
            onConsole?.Invoke("[" + Device.Name + "] Action 'unlock' called.");
            Owner.Actions[A.unlockState].returnedValue = (canManipulate() ? LockErrorCode.None : LockErrorCode.Other);
            if (!canManipulate()) { return; }
            Device.setUnlock();
            queueSync();
        }
        private void autoLockAction(string id, IDictionary<string, DriverEntityValue> parameters) {
            onConsole?.Invoke("[" + Device.Name + "] Action 'autoLock' called.");
            // The parameter is read before the permission check, so a missing value is handled by
            // getBool even when the call will be refused.
            bool on = SOLNOTECAction.getBool(parameters, D.on);
            Owner.Actions[A.AutoLockEnabled].returnedValue = (canManipulate() ? LockErrorCode.None : LockErrorCode.Other);
            if (!canManipulate()) { return; }
            // The device model's field is set before the setter call, so the syncDevice that
            // follows publishes the requested value.
            Device.autoLockEnabled = on;
            Device.setAutoLock(on);
            syncDevice();
        }
        private void autoLockDelayAction(string id, IDictionary<string, DriverEntityValue> parameters) {
            onConsole?.Invoke("[" + Device.Name + "] Action 'autoLockDelay' called.");
            // Example: with a range of 0..300 seconds, a request for 500 is stored and sent as
            // 300.
            long delay = clamp(SOLNOTECAction.getLong(parameters, D.delay), Device.autoLockDelay);
            Owner.Actions[A.AutoLockDelay].returnedValue = (canManipulate() ? LockErrorCode.None : LockErrorCode.Other);
            if (!canManipulate()) { return; }
            Device.autoLockDelay.value = delay;
            Device.setAutoLockDelay(delay);
            syncDevice();
        }
        private void privacyModeAction(string id, IDictionary<string, DriverEntityValue> parameters) {
            onConsole?.Invoke("[" + Device.Name + "] Action 'privacyMode' called.");
            bool on = SOLNOTECAction.getBool(parameters, D.on);
            Owner.Actions[A.PrivacyModeEnabled].returnedValue = (canManipulate() ? LockErrorCode.None : LockErrorCode.Other);
            if (!canManipulate()) { return; }
            Device.privacyModeEnabled = on;
            Device.setPrivacyMode(on);
            syncDevice();
        }
        private void wrongPinCodeLimitAction(string id, IDictionary<string, DriverEntityValue> parameters) {
            onConsole?.Invoke("[" + Device.Name + "] Action 'pinCodesEnabled' called.");
            // Clamped to the device's pin attempt range before it is stored and sent, the same as
            // delay and volume.
            var attempts = clamp(SOLNOTECAction.getLong(parameters, D.attempts), Device.wrongPinCodeLimit);
            Owner.Actions[A.WrongPinCodeLimit].returnedValue = (canManipulate() ? LockErrorCode.None : LockErrorCode.Other);
            if (!canManipulate()) { return; }
            Device.wrongPinCodeLimit.value = attempts;
            Device.setWrongPinCodeLimit(attempts);
            syncDevice();
        }
        private void volumeAction(string id, IDictionary<string, DriverEntityValue> parameters) {
            onConsole?.Invoke("[" + Device.Name + "] Action 'volume' called.");
            // The volume is clamped to the device's range. A value outside it is sent as the
            // nearest limit, and the call still returns None when manipulation is allowed.
            long volume = clamp(SOLNOTECAction.getLong(parameters, D.volume), Device.volume);
            Owner.Actions[A.BeepVolume].returnedValue = (canManipulate() ? LockErrorCode.None : LockErrorCode.Other);
            if (!canManipulate()) { return; }
            Device.volume.value = volume;
            Device.setVolume(volume);
            syncDevice();
        }
        #endregion
    }
}
