/*
 * Drives a Crestron SDK shade entity from a SOLNOTEC cover device. It publishes the cover's state
 * as entity properties and turns entity actions into cover commands. Link builds the properties
 * and actions, announces the changed definition, pushes the first Update and starts polling;
 * Dispose stops the timer and polling. Open, Close, Stop and moveToPosition go through
 * movePosition or moveStop. These either command the real device or simulate a timed move with a
 * timer and linear interpolation, then call Update. Update maps the cover's state, position and
 * isOn onto the entity properties and a numeric state code, raising onStateChanged on open/closed
 * edges.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.eXtension;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.Support;
using System;
using System.Collections.Generic;
using static Crestron.DeviceDrivers.SDK.EntityModel.DelegateDataDrivenConfigurationController;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Adapter between one SOLNOTECCoverDevice and the owner's entity. All published properties
    /// live in Owner.Properties under fixed keys, which Link and its establish helpers must create
    /// before anything reads them.
    /// </summary>
    public class CPLLCSDKDeviceShade : ICPLLCDevice
    {
        private Action<string> _onConsole;
        public Action<string> onConsole
        {
            // The stored delegate is returned only while the owner reports testing, or when there
            // is no owner, so console logging is silent otherwise.
            get { return (Owner?.isTesting ?? true) ? _onConsole : null; }
            set { _onConsole = value; }
        }
        /// <summary>
        /// Receives a context message and the caught exception from every try/catch in this class.
        /// </summary>
        public Action<String, Exception> onException;
        /// <summary>
        /// Raised by Update with true when the state code first becomes 1 and with false when it
        /// first becomes 4, never on repeats.
        /// </summary>
        public Action<bool> onStateChanged;

        /// <summary>
        /// This is used to determine what exact type this driver is. Is it a shade, a drape or other.
        /// </summary>
        public ShadeType Type { get; set; } = ShadeType.Other;
        /// <summary>
        /// Optional; when null, establishUI does not create the movementDirection property.
        /// </summary>
        public ShadeMovementDirection? Direction { get; set; }
        /// <summary>
        /// This will determine if the driver will implement a position value in its UI.
        /// </summary>
        public Boolean hasPosition { get; set; } = false;

        internal SOLNOTECCoverDevice coverDevice { get; set; }
        internal ICPLLCOwner Owner { get; set; }
        internal CPLLCSDKDeviceSettings Settings { get; set; }
        /// <summary>
        /// Holds the one pending simulated move; each new move or stop disposes the previous timer
        /// first.
        /// </summary>
        private SOLNOTECTimer transitionTimer { get; set; }
        private DateTime transitionStart { get; set; }
        private double transitionFromLevel { get; set; }
        private double transitionToLevel { get; set; }
        /// <summary>
        /// Length of the running simulated move in milliseconds; 0 means no simulation is running.
        /// </summary>
        private long transitionDuration { get; set; }
        /// <summary>
        /// Last state code written by device_changeState, used to detect changes: 1, 2, 3, 4 or 5
        /// as chosen in Update.
        /// </summary>
        private Int32 currentState { get; set; }
        /// <summary>
        /// Kept across Update calls, so an idle cover still reports the direction of its last
        /// opening or closing.
        /// </summary>
        private ShadePositionLastMovementDirection lastMovementDirection { get; set; }
        private Boolean hasOpenCloseTilt
        {
            // True if the cover supports either tilt direction; this decides whether the tilt
            // actions are created.
            get { return coverDevice.hasOpenTilt || coverDevice.hasCloseTilt; }
        }

        public CPLLCSDKDeviceShade(ICPLLCOwner owner, SOLNOTECCoverDevice device)
        {
            Owner = owner;
            Settings = owner.Settings;
            coverDevice = device;

            // This entity exposes no settings UI of its own.
            Settings.hasUi = false;

            // Shade maps to ShadeType.Shade and curtain to Drape. Any other category becomes Other
            // but gets the same coverType as a shade.
            switch(coverDevice.Category)
            {
                case SOLNOTECCoverCat.shade: Type = ShadeType.Shade; Settings.coverType = ab.fr(-1208972383); break;
                case SOLNOTECCoverCat.curtain: Type = ShadeType.Drape; Settings.coverType = ab.fr(-1208957212); break;
                default: Type = ShadeType.Other; Settings.coverType = ab.fr(-1208972383); break;
            }
        }

        public void Link()
        {
            onConsole?.Invoke(string.Format(ab.fr(-1208957192), ab.fr(-1208957269), coverDevice.Name, Type, hasPosition, hasOpenCloseTilt, Settings.isDevice));
            try
            {
                // isAvailable must exist before any action runs, since hasLicensedDevice and
                // Update cast and read it.
                Owner.Properties["isAvailable"] = new SOLNOTECProperty<Boolean>(Owner, "isAvailable");
                Owner.Properties["hasTransition"] = new SOLNOTECProperty<Boolean>(Owner, "hasTransition") { Value = true };

                establishUI();
                if (hasPosition)
                {
                    establishPositionUI();
                }

                if (hasOpenCloseTilt)
                {
                    establishOpenCloseTilt();
                }

                // Raised only after every property and action is registered, so the platform sees
                // the complete definition once.
                Owner.Entity.RaiseDefinitionChangedEvent();

                // Pushes the initial values before polling begins to refresh them.
                Update();
                Owner.startPolling();
            }
            catch(Exception e)
            {
                onException?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208973998)}", e);
            }
        }

        /// <summary>
        /// Writes straight into the isAvailable property; the next Update overwrites it with
        /// coverDevice.isAvailable.
        /// </summary>
        public void licenseStateChanged(Boolean state)
        {
            ((SOLNOTECProperty<Boolean>)Owner.Properties["isAvailable"]).Value = state;
        }

        /// <summary>
        /// Only logs; no attributes are read here.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208942999)}");
        }

        public void Dispose()
        {
            transitionTimer?.Dispose();
            // Stopping polling depends on the Owner passed to the constructor, so Dispose must not
            // run before construction completes.
            Owner.stopPolling();
        }

        /// <summary>
        /// Adds a polling configuration step for covers that poll, wrapped between beginExtension
        /// and endExtension. endExtension hands the result to func.
        /// </summary>
        public void establishAttributes(ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                // Covers without polling get no configuration step and func is never called.
                if (!coverDevice.hasPolling)
                    return;

                onConsole?.Invoke(string.Format(ab.fr(-1208974053), ab.fr(-1208957269), coverDevice.Name, Owner.isTesting, coverDevice.Model, coverDevice.ID, Owner));
                Owner.beginExtension(false, false);
                Owner.Configuration.addStep(ab.fr(-1208973885));
                Owner.Configuration.addPolling(coverDevice);
                Owner.endExtension(func);
            }
            catch (Exception e)
            {
                onException?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208968587)}", e);
            }
        }

        /// <summary>
        /// Creates the basic movement properties and wires the Open, Close and Stop UI actions to
        /// their handlers.
        /// </summary>
        private void establishUI()
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208957292)}");
            Owner.Properties["moveState"] = new SOLNOTECProperty<ShadeMovementState?>(Owner, "moveState");
            Owner.Properties["shadeType"] = new SOLNOTECProperty<ShadeType>(Owner, "shadeType") { Value = Type };
            if (Direction != null)
            {
                Owner.Properties["movementDirection"] = new SOLNOTECProperty<ShadeMovementDirection>(Owner, "movementDirection") { Value = Direction.Value };
            }

            SOLNOTECAction.UI(Owner, "Open").onExecuted += buttonOpenExecuted;
            SOLNOTECAction.UI(Owner, "Close").onExecuted += buttonCloseExecuted;
            SOLNOTECAction.UI(Owner, "Stop").onExecuted += buttonStopExecuted;
        }

        /// <summary>
        /// Requires both an owner license and the isAvailable property, so commands are ignored
        /// while the cover is unavailable even when licensed.
        /// </summary>
        private Boolean hasLicensedDevice()
        {
            return Owner.isLicensed && ((SOLNOTECProperty<Boolean>)Owner.Properties["isAvailable"]).Value;
        }

        /// <summary>
        /// Position runs from 0.0 to 1.0, where 1.0 calls setOpen and 0.0 calls setClose. Any value
        /// between goes to setPosition.
        /// </summary>
        private void movePosition(Double position)
        { 
            onConsole?.Invoke(string.Format(ab.fr(-1208956952), ab.fr(-1208957269), coverDevice.Name, position, coverDevice.position, Owner.isLicensed));

            if (!hasLicensedDevice()) return;

            try
            {
                if (Settings.isDevice)
                {
                    if (position >= 1.0)
                        coverDevice.setOpen();
                    else if (position <= 0.0)
                        coverDevice.setClose();
                    else
                        coverDevice.setPosition(position);

                    // With multi-state or feedback-only settings, the real device reports its own
                    // movement through polling, so no local simulation or Update follows.
                    if (Settings.hasMultiState || Settings.useOnlyFeedback)
                        return;
                }

                // Reached for real devices without feedback-only settings and for simulated
                // covers. The move is animated locally and published at once.
                transitionToPosition(position);
                Update();
            }
            catch (Exception e)
            {
                onException?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208956966)}", e);
            }
        }

        /// <summary>
        /// Stops a real device first, then freezes any simulated move at its interpolated level.
        /// </summary>
        private void moveStop()
        {
            onConsole?.Invoke(string.Format(ab.fr(-1208957009), ab.fr(-1208957269), coverDevice.Name, coverDevice.isMoving, Owner.isLicensed));

            if (!hasLicensedDevice()) return;

            try
            {
                if (Settings.isDevice)
                {
                    coverDevice.setStop();

                    if (Settings.hasMultiState || Settings.useOnlyFeedback)
                        return;
                }

                // A cover that is not moving has nothing to freeze, so the position and state are
                // left as they are.
                if (!coverDevice.isMoving)
                    return;

                transitionTimer?.Dispose();
                // Takes the interpolated level before resetPositionTransition zeroes
                // transitionDuration. After that, getCurrentTransitionLevel would fall back to the
                // stored level.
                coverDevice.position = getCurrentTransitionLevel();
                coverDevice.state = SOLNOTECMoveState.stopped;
                resetPositionTransition();
                Update();
            }
            catch (Exception e)
            { 
                onException?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208957043)}", e);
            }
        }


        /// <summary>
        /// Starts a simulated move. A move already in progress starts from its interpolated level,
        /// so a reversal midway needs only the time for the distance left.
        /// </summary>
        private void transitionToPosition(Double newPosition)
        {
            double oldPosition = coverDevice.isMoving ? getCurrentTransitionLevel() : getCurrentRealLevel();

            // The open time is used when moving toward a higher position, otherwise the close
            // time. Both are scaled by the fraction of full travel.
            Int64 time = (newPosition > oldPosition) ? coverDevice.transitionOpen : coverDevice.transitionClose;
            // Example: transitionOpen 20000, from 0.25 to 0.75 gives Math.Round(20000 * 0.5) =
            // 10000 ms. Without hasTransition the duration is 0.
            var duration = coverDevice.hasTransition ? (Int64)Math.Round(time * Math.Abs(newPosition - oldPosition)) : 0L;

            onConsole?.Invoke(string.Format(ab.fr(-1208957026), ab.fr(-1208957269), coverDevice.Name, oldPosition, newPosition, duration));

            transitionTimer?.Dispose();
            transitionTimer = null;

            // A zero duration or an unchanged target skips the timer and sets the final state
            // right away.
            if (duration <= 0 || oldPosition == newPosition)
            {
                setPositionImmediate(newPosition);
                return;
            }

            transitionStart = DateTime.UtcNow;
            transitionFromLevel = oldPosition;
            transitionToLevel = newPosition;
            transitionDuration = duration;

            // isOn tracks the target, true only when heading to 0.0, so it already holds the end
            // value while the cover moves.
            coverDevice.isOn = newPosition <= 0.0;
            coverDevice.state = (newPosition > oldPosition) ? SOLNOTECMoveState.opening : SOLNOTECMoveState.closing;

            // Publishes target, duration and start so the UI can animate; the property exists only
            // when hasPosition is set.
            if (hasPosition)
                ((SOLNOTECProperty<LevelTransition>)Owner.Properties["positionTransition"]).Value = new LevelTransition(newPosition, duration, oldPosition);

            // When the timer fires after duration, transitionFinished lands on the target and
            // publishes it.
            transitionTimer = new SOLNOTECTimer
            (
                transitionFinished, duration, false, true
            );
        }

        private void setPositionImmediate(double position)
        {
            onConsole?.Invoke(string.Format(ab.fr(-1208957912), ab.fr(-1208957269), coverDevice.Name, position));

            coverDevice.position = position;
            coverDevice.isOn = position <= 0.0;
            // Example: 0.0 gives closed, 1.0 gives open and 0.4 gives stopped.
            coverDevice.state = position <= 0.0 ? SOLNOTECMoveState.closed : position >= 1.0 ? SOLNOTECMoveState.open : SOLNOTECMoveState.stopped;
            resetPositionTransition();
        }

        /// <summary>
        /// Linear interpolation over elapsed wall-clock time, clamped at the target. Example: from
        /// 0.2 to 0.8 over 6000 ms, after 3000 ms the factor is 0.5 and the level is 0.5.
        /// </summary>
        private double getCurrentTransitionLevel()
        {
            if (transitionDuration <= 0L)
                return getCurrentRealLevel();

            var factor = Math.Min(1.0, (DateTime.UtcNow - transitionStart).TotalMilliseconds / transitionDuration);
            return transitionFromLevel + (transitionToLevel - transitionFromLevel) * factor;
        }

        /// <summary>
        /// Without position support the level is two-valued: isOn is 0.0 and anything else is 1.0.
        /// </summary>
        private double getCurrentRealLevel()
        {
            if (hasPosition)
                return coverDevice.position;
            else
                return coverDevice.isOn ? 0.0 : 1.0;
        }

        private void resetPositionTransition()
        {
            // Zeroing the duration makes getCurrentTransitionLevel report the real level again.
            transitionDuration = 0L;

            if (!hasPosition)
                return;

            var positionTransition = (SOLNOTECProperty<LevelTransition>)Owner.Properties["positionTransition"];
            // Cleared only when set, which avoids a needless property change.
            if (positionTransition.Value != null)
                positionTransition.Value = null;
        }

        private void establishPositionUI()
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208957939)}");
            // Relative range with a step of 1.0/100.0. Both shadePosition and the moveToPosition
            // parameter subscribe to it by the name "transition".
            Owner.Properties["transition"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(Owner, "transition") { Value = new DriverEntityValueRelativeRange(1.0 / 100.0) };
            Owner.Properties["shadePosition"] = new SOLNOTECProperty<Double>(Owner, "shadePosition", null, null, null, null, false, true, false, null, "transition");
            Owner.Properties["shadeOpen"] = new SOLNOTECProperty<Boolean>(Owner, "shadeOpen");
            Owner.Properties["shadeClose"] = new SOLNOTECProperty<Boolean>(Owner, "shadeClose");
            Owner.Properties["movementLastDirection"] = new SOLNOTECProperty<ShadePositionLastMovementDirection>(Owner, "movementLastDirection") { Value = lastMovementDirection };

            Owner.Properties["positionTransition"] = new SOLNOTECProperty<LevelTransition>(Owner, "positionTransition");

            Owner.Actions["moveToPosition"] = new SOLNOTECAction(Owner, "moveToPosition");
            Owner.Actions["moveToPosition"].AddParameter<double>("position", subscription: "transition");
            // The action is created before its handler is attached; the parameter named "position"
            // is what moveToPosition reads.
            Owner.Actions["moveToPosition"].Create(logError: false);
            Owner.Actions["moveToPosition"].onExecuted += moveToPosition;
        }

        /// <summary>
        /// Tilt actions send commands to a real device only; there is no simulation or Update for
        /// tilt.
        /// </summary>
        private void establishOpenCloseTilt()
        {
            onConsole?.Invoke(string.Format(ab.fr(-1208957639), ab.fr(-1208957269), coverDevice.Name, coverDevice.hasOpenTilt, coverDevice.hasCloseTilt));
            SOLNOTECAction.UI(Owner, "TiltOpen").onExecuted += buttonTiltOpenExecuted;
            SOLNOTECAction.UI(Owner, "TiltClose").onExecuted += buttonTiltCloseExecuted;
            SOLNOTECAction.UI(Owner, "TiltStop").onExecuted += buttonTiltStopExecuted;
        }

        public void establishActions()
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208968479)}");
        }

        /// <summary>
        /// Removes the four movement events from the owner; this class raises none of them.
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208968570)}");
            SOLNOTECEvent.Remove(Owner, "closed");
            SOLNOTECEvent.Remove(Owner, "open");
            SOLNOTECEvent.Remove(Owner, "opening");
            SOLNOTECEvent.Remove(Owner, "closing");
        }

        /// <summary>
        /// Stores the new code and returns true only when it differs from the previous one, so
        /// callers can act on edges.
        /// </summary>
        private bool device_changeState(Int32 value)
        {
            onConsole?.Invoke(string.Format(ab.fr(-1208957514), ab.fr(-1208957269), coverDevice.Name, value, currentState));
            var hasChange = currentState != value;
            currentState = value;
            return hasChange;
        }

        /// <summary>
        /// Starts polling again; Link also calls startPolling.
        /// </summary>
        public void handleInitialization()
        {
            try
            {
                onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208968325)}");
                Owner.startPolling();
            }
            catch (Exception e)
            {
                onException?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208968325)}", e);
            }
        }

        /// <summary>
        /// Publishes the cover state inside one batched update. Without a license nothing is
        /// published at all.
        /// </summary>
        public void Update()
        {
            onConsole?.Invoke(string.Format(ab.fr(-1208957551), ab.fr(-1208957269), coverDevice.Name, Owner.isLicensed, coverDevice.state, coverDevice.position, coverDevice.isOn, coverDevice.isAvailable));
            if (!Owner.isLicensed)
                return; // halt all devices, if not fully licensed!!!

            try
            {
                // Batching sends all property changes together when the using block ends,
                // including the early return below.
                using (Owner.Entity.PropertyChangeTracker.StartBatchedUpdate())
                {
                    ((SOLNOTECProperty<Boolean>)Owner.Properties["isAvailable"]).Value = coverDevice.isAvailable;

                    // isAvailable is written before this return, so an unavailable cover still
                    // reports that fact while its other properties keep their old values.
                    if (!coverDevice.isAvailable)
                        return;

                    // Any state other than opening or closing, including open, closed and stopped,
                    // is published as Idle.
                    ShadeMovementState moveState = ShadeMovementState.Idle;

                    switch (coverDevice.state)
                    {
                        case SOLNOTECMoveState.opening:
                            moveState = ShadeMovementState.Opening;
                            lastMovementDirection = ShadePositionLastMovementDirection.Open;
                            break;
                        case SOLNOTECMoveState.closing:
                            moveState = ShadeMovementState.Closing;
                            lastMovementDirection = ShadePositionLastMovementDirection.Close;
                            break;
                    }

                    ((SOLNOTECProperty<ShadeMovementState?>)Owner.Properties["moveState"]).Value = moveState;

                    Boolean isOpen = false;
                    Boolean isClosed = false;

                    if (hasPosition)
                    {
                        // Clamped to 0..1. Example: position 1.2 becomes 1.0, which sets isClosed;
                        // shadeOpen receives isClosed and shadeClose receives isOpen.
                        var positionValue = Math.Max(0.0, Math.Min(1.0, coverDevice.position));
                        isOpen = positionValue <= 0.0;
                        isClosed = positionValue >= 1.0;
                        ((SOLNOTECProperty<Double>)Owner.Properties["shadePosition"]).Value = positionValue;
                        ((SOLNOTECProperty<Boolean>)Owner.Properties["shadeOpen"]).Value = isClosed;
                        ((SOLNOTECProperty<Boolean>)Owner.Properties["shadeClose"]).Value = isOpen;
                        ((SOLNOTECProperty<ShadePositionLastMovementDirection>)Owner.Properties["movementLastDirection"]).Value = lastMovementDirection;
                    }
                    else
                    {
                        // Without position support, isOn alone decides the open/closed pair, and
                        // the two are always opposite.
                        isOpen = coverDevice.isOn;
                        isClosed = !coverDevice.isOn;
                    }

                    // Opening is code 3 and closing is code 2, with no callback. When idle, isOpen
                    // gives 1 and isClosed gives 4, each raising onStateChanged once on change;
                    // anything between gives 5.
                    switch (moveState)
                    {
                        case ShadeMovementState.Opening:
                            device_changeState(3);
                            break;
                        case ShadeMovementState.Closing:
                            device_changeState(2);
                            break;
                        default:
                            {
                                if (isOpen)
                                {
                                    if (device_changeState(1))
                                        onStateChanged?.Invoke(true);
                                }
                                else if (isClosed)
                                {
                                    if (device_changeState(4))
                                        onStateChanged?.Invoke(false);
                                }
                                else
                                {
                                    device_changeState(5);
                                }
                            }
                            break;
                    }
                }
            }
            catch(Exception e)
            {
                onException?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208972723)}", e);
            }
        }

        #region Actions
        private void buttonOpenExecuted(String id, IDictionary<String, DriverEntityValue> parameters)
        {
            movePosition(1.0);
        }
        private void buttonCloseExecuted(String id, IDictionary<String, DriverEntityValue> parameters)
        {
            movePosition(0.0);
        }
        private void buttonStopExecuted(String id, IDictionary<String, DriverEntityValue> parameters)
        {
            moveStop();
        }

        /// <summary>
        /// Timer callback: snaps to the stored target, marking open, closed or stopped and clearing
        /// the transition, then publishes.
        /// </summary>
        private void transitionFinished()
        {
            setPositionImmediate(transitionToLevel);
            Update();
        }

        private void moveToPosition(String id, IDictionary<String, DriverEntityValue> parameters)
        {
            try
            {
                // Clamped to 0..1 before use. Example: 1.5 becomes 1.0, which takes the setOpen
                // path in movePosition.
                Double position = Math.Max(0.0, Math.Min(1.0, SOLNOTECAction.getDouble(parameters, "position")));
                onConsole?.Invoke(string.Format(ab.fr(-1208958424), ab.fr(-1208957269), coverDevice.Name, ab.fr(-1208957626), position));
                movePosition(position);
            }
            catch (Exception e)
            {
                onException?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208958450)}", e);
            }
        }

        private void buttonTiltOpenExecuted(String id, IDictionary<String, DriverEntityValue> parameters)
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208958228)}");
            // Like the buttons below, only sends a command when licensed, available and a real
            // device.
            if (hasLicensedDevice() && Settings.isDevice)
                coverDevice.setTiltOpen();
        }
        private void buttonTiltCloseExecuted(String id, IDictionary<String, DriverEntityValue> parameters)
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208958257)}");
            if (hasLicensedDevice() && Settings.isDevice)
                coverDevice.setTiltClose();
        }
        private void buttonTiltStopExecuted(String id, IDictionary<String, DriverEntityValue> parameters)
        {
            onConsole?.Invoke($"{ab.fr(-1208957263)}{coverDevice.Name}{ab.fr(-1208958289)}");
            // Tilt stop uses the same setStop command as a normal stop.
            if (hasLicensedDevice() && Settings.isDevice)
                coverDevice.setStop();
        }
        #endregion
    }
}
