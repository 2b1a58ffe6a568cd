/*
 * Exposes a fan device through an owner's entity model as properties and actions. Link creates the
 * properties and actions, subscribes the handlers, pushes the current state with Update and starts
 * polling. Each action handler first checks licensing. When the settings mark the object as a
 * device, the handler sends a command to the device; otherwise it changes the device's fields in
 * place and calls Update to mirror them. Fan speed is translated in both directions between the
 * device's numeric range (min, max, step) and a list of up to five named speeds taken from a
 * static table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Holds no fan state of its own beyond the list of offered speeds; on, speed, direction and
    /// preset are read from and written to _device, and shown through the owner's Properties.
    /// </summary>
    public class CPLLCSDKDeviceFanModel : ICPLLCDevice
    {
        #region . . . [ Variables ] . . .

        #region | (Static) SOLNOTECFanSpeedControlMapping | . . . [ Variables ]
        /// <summary>
        /// Maps a fan speed-step count to the ordered set of manual speeds that
        /// should be offered.
        /// </summary>
        private static readonly FanSpeed[][] SOLNOTECFanSpeedControlMapping = new FanSpeed[][]
        {
            new FanSpeed[] { FanSpeed.High },
            new FanSpeed[] { FanSpeed.Low, FanSpeed.High },
            new FanSpeed[] { FanSpeed.Low, FanSpeed.Medium, FanSpeed.High },
            new FanSpeed[] { FanSpeed.Low, FanSpeed.MediumLow, FanSpeed.MediumHigh, FanSpeed.High },
            new FanSpeed[] { FanSpeed.Low, FanSpeed.MediumLow, FanSpeed.Medium, FanSpeed.MediumHigh, FanSpeed.High }
        };


        #endregion

        /// <summary>
        /// Delegate for Communicating Debug Messages.
        /// </summary>
        public Action<string> onConsole { get { return (_owner?.isTesting ?? true) ? _onConsole : null; } set { _onConsole = value; } }
        /// <summary>
        /// Backing field for onConsole, whose getter returns this delegate only when the owner is
        /// null or reports isTesting, so every logging call in the class does nothing otherwise.
        /// </summary>
        Action<string> _onConsole;

        /// <summary>
        /// Delegates for Communicating Exceptions.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Delegate for Communicating State Changes
        /// </summary>
        public Action<bool> onStateChanged;

        /// <summary>
        /// Device
        /// </summary>
        internal SOLNOTECFanDevice _device { get; set; }

        /// <summary>
        /// Owner
        /// </summary>
        internal ICPLLCOwner _owner { get; set; }

        /// <summary>
        /// Device Settings
        /// </summary>
        internal CPLLCSDKDeviceSettings _settings { get; set; }

        /// <summary>
        /// Available Manual Fan Speeds
        /// </summary>
        private List<FanSpeed> _availableFanSpeeds { get; set; } = new List<FanSpeed>();

        #endregion

        #region . . . [ Constructor ] . . .
        /// <summary>
        /// Constructor for CPLLCSDKDeviceFanModel
        /// </summary>
        /// <param name="owner">SOLNOTEC.SDK.ICPLLCOwner</param>
        /// <param name="device">SOLNOTEC.BaseClass.SOLNOTECFanDevice</param>
        public CPLLCSDKDeviceFanModel(ICPLLCOwner owner, SOLNOTECFanDevice device)
        {
            _owner = owner;
            _settings = owner.Settings;
            _device = device;
            // Switches off the UI flag on the settings object taken from the owner.
            _settings.hasUi = false;
        }
        #endregion



        #region . . . [ Public Functions ] . . .

        #region | Link | . . . [ Public Functions ]
        /// <summary>
        /// Links the UI Properties and Actions
        /// </summary>
        public void Link()
        {
            onConsole?.Invoke((string.Format("{0}: [{1}] Linking Fan (Speed:{2}, HasDirection:{3}, Presets:{4}, IsDevice: {5})",
                this.GetType().Name,
                _device.Name,
                _device.hasSetSpeed,
                _device.hasDirection,
                HasFanPresets(),
                _settings.isDevice
                )));
            // If any step in this block throws, the remaining steps are skipped, including Update
            // and startPolling.
            try
            {
                //Last bit to confirm that the device is available
                _owner.Properties[CPLLCID.AVAILABLE] = new SOLNOTECProperty<bool>(_owner, CPLLCID.AVAILABLE, isHidden: false, isWriteable: true);
                _owner.Properties[CPLLCID.LICENSED] = new SOLNOTECProperty<bool>(_owner, CPLLCID.LICENSED, isHidden: false, isWriteable: true) { Value = true };

                // Properties and actions are all created before RaiseDefinitionChangedEvent.
                // Update runs after them because it casts these properties. It touches SPEED,
                // REVERSE and PRESET only under the same conditions that created them here.
                LinkFanState();
                if (_device.hasSetSpeed) LinkFanSpeed();
                if (_device.hasDirection) LinkFanDirection();
                if (HasFanPresets()) LinkFanPresets();
                _owner.Entity.RaiseDefinitionChangedEvent();
                Update();
                _owner.startPolling();
            }
            catch (Exception ex)
            {
                onException?.Invoke(string.Format("{0}: Device {1} unable to Link", this.GetType().Name, _device.Name), ex);
            }
        }
        #endregion

        #region |  | . . . [ Public Functions ]
        /// <summary>
        /// Licensing Handler
        /// </summary>
        /// <param name="state"></param>
        public void licenseStateChanged(bool state)
        {
            ((SOLNOTECProperty<bool>)_owner.Properties[CPLLCID.AVAILABLE]).Value = state;
        }

        /// <summary>
        /// Attribute Retrieval Handler
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke(string.Format("{0}: Device {1} Handling Attribute Retrieval", this.GetType().Name, _device.Name));
        }

        /// <summary>
        /// IDispoably Implementation
        /// </summary>
        public void Dispose()
        {
            // Only stops polling; the action handlers subscribed during Link are not removed.
            _owner.stopPolling();
        }

        /// <summary>
        /// Handles Establishing Attributes.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                // A device without polling gets no configuration extension at all.
                if (!this._device.hasPolling) return;
                onConsole?.Invoke(string.Format("{0}: [{1}] Establish Polling: (testing: {2}, Model:{3}, ID:{4}, CPLLCIO:{5})", this.GetType().Name, this._device.Name, _owner.isTesting, this._device.Model, this._device.ID, _owner));
                // The polling step and the device's polling entry are added between beginExtension
                // and endExtension, and func is passed to endExtension.
                _owner.beginExtension(false, false);
                _owner.Configuration.addStep("update.status");
                _owner.Configuration.addPolling(_device);
                _owner.endExtension(func);
            }
            catch (Exception ex)
            {
                onException?.Invoke(string.Format("{0}: Device {1} Unable to Establish Attributes", this.GetType().Name, _device.Name), ex);
            }
        }

        /// <summary>
        /// Handles Actions Creation
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke(string.Format("{0}: Device {1} Handling Actions Creation", this.GetType().Name, _device.Name));
        }

        /// <summary>
        /// Handles Events Creations
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke(string.Format("{0}: Device {1} Handling Event Creation", this.GetType().Name, _device.Name));
        }
        #endregion

        #region | isLicensed | . . . [ Public Functions ]
        /// <summary>
        /// Main Licensing Check
        /// </summary>
        /// <returns></returns>
        bool isLicensed() => _owner.isLicensed && ((SOLNOTECProperty<bool>)_owner.Properties[CPLLCID.AVAILABLE]).Value;
        #endregion

        #endregion

        #region . . . [ Private Functions ] . . .

        #region | LinkFan | . . . [ Private Functions ]
        /// <summary>
        /// Creates the ON property and routes the ON and OFF UI actions to handleActionToggle with
        /// true and false.
        /// </summary>
        private void LinkFanState()
        {
            onConsole?.Invoke(string.Format("{0}: [{1}] Handling State Link", this.GetType().Name, _device.Name));
            _owner.Properties[CPLLCID.ON] = new SOLNOTECProperty<bool>(_owner, CPLLCID.ON, isHidden: false, isWriteable: true);
            SOLNOTECAction.UI(_owner, CPLLCID.ON).onExecuted += handleActionToggleOn;
            SOLNOTECAction.UI(_owner, CPLLCID.OFF).onExecuted += handleActionToggleOff;
        }

        /// <summary>
        /// In device mode the request becomes a setOn or setOff command. Otherwise isOn is set
        /// directly and Update republishes it.
        /// </summary>
        private void handleActionToggle(bool state)
        {
            onConsole?.Invoke(string.Format("{0}: [{1}] Handling State Change Request to State:(requested:{2}; current:{3}), licensed = {4})", this.GetType().Name, _device.Name, state, _device.isOn, _owner.isLicensed));
            if (!isLicensed()) return;
            try
            {
                if (_settings.isDevice)
                    if (state) _device.setOn();
                    else _device.setOff();
                else _device.isOn = state;
                // Raised with the requested state as soon as the command or assignment returns
                // without an exception, in either mode.
                onStateChanged?.Invoke(state);
                // In device mode the properties are not refreshed here.
                if (!_settings.isDevice) Update();
            }
            catch (Exception ex)
            {
                onException?.Invoke(String.Format("{0}: [{1}] Issue Handling State Change", this.GetType().Name, _device.Name), ex);
            }
        }
        #endregion

        #region | LinkFanSpeed | . . . [ Private Functions ]
        /// <summary>
        /// Counts the selectable positions in the device's range, including both ends. For example,
        /// min 0, max 100 and step 25 give floor(100/25)+1 = 5. A step of zero or less is treated
        /// as 1, and the result is at least 1 even when max is below min.
        /// </summary>
        private long getSpeedStepCount()
        {
            double step = _device.speed.step > 0 ? _device.speed.step : 1;
            return Math.Max(1, (long)Math.Floor((_device.speed.max - _device.speed.min) / step) + 1);
        }

        private void LinkFanSpeed()
        {
            long stepCount = getSpeedStepCount();
            // Picks the table row for the step count, capped at the last row. For example, 4 steps
            // select the fourth row (Low, MediumLow, MediumHigh, High), and 101 steps select the
            // five-speed row.
            _availableFanSpeeds = new List<FanSpeed>(SOLNOTECFanSpeedControlMapping[Math.Min(stepCount, SOLNOTECFanSpeedControlMapping.Length) - 1]);
            onConsole?.Invoke(string.Format("{0}: [{1}] Linking Fan Speed using [{2}, speedSteps:{3}] and Speeds [{4}]", this.GetType().Name, _device.Name, _device.speed, stepCount, string.Join(", ", _availableFanSpeeds)));
            // The published list puts Off before the manual speeds. _availableFanSpeeds leaves Off
            // out, so setSpeed handles Off separately.
            var feedbackList = new List<FanSpeed>() { FanSpeed.Off };
            feedbackList.AddRange(_availableFanSpeeds);
            _owner.Properties[CPLLCID.AVAILABLE_SPEEDS] = new SOLNOTECProperty<System.Collections.Generic.ICollection<FanSpeed>>(_owner, CPLLCID.AVAILABLE_SPEEDS, isHidden: false, isWriteable: true)
            {
                Value = feedbackList
            };
            // Creates the SPEED property and a SPEED action with one FanSpeed parameter, handled
            // by HandleSetSpeed.
            _owner.Properties[CPLLCID.SPEED] = new SOLNOTECProperty<FanSpeed>(_owner, CPLLCID.SPEED, isHidden: false, isWriteable: true);
            _owner.Actions[CPLLCID.SPEED] = new SOLNOTECAction(_owner, CPLLCID.SPEED);
            _owner.Actions[CPLLCID.SPEED].AddParameter<FanSpeed>(SOLNOTECTag.SPEED);
            _owner.Actions[CPLLCID.SPEED].Create();
            _owner.Actions[CPLLCID.SPEED].onExecuted += HandleSetSpeed;
        }

        /// <summary>
        /// Off turns the fan off through handleActionToggle. A speed that is not offered is
        /// ignored. In simulated mode, setting a speed also turns the fan on.
        /// </summary>
        private void setSpeed(FanSpeed speed)
        {
            if (!isLicensed()) return;
            if (speed == FanSpeed.Off)
            {
                handleActionToggle(false);
                return;
            }
            int index = _availableFanSpeeds.IndexOf(speed);
            if (index < 0) return;
            long targetValue = getSpeedValueForIndex(index);
            if (_settings.isDevice)
            {
                _device.setFanSpeed(targetValue);
            }
            else
            {
                _device.speed.value = targetValue;
                _device.isOn = true;
                Update();
            }
        }

        /// <summary>
        /// Spreads the offered speeds evenly over the step positions. For example, min 0, max 100
        /// and step 1 give 101 steps. With five speeds, index 2 maps to round(2*100/4) = 50, so the
        /// value is 50, and index 4 maps to 100. With a single offered speed, the top step is used.
        /// </summary>
        private long getSpeedValueForIndex(int index)
        {
            double step = _device.speed.step > 0 ? _device.speed.step : 1;
            long stepCount = getSpeedStepCount();
            int speedCount = _availableFanSpeeds.Count;
            long stepIndex = speedCount > 1
                ? (long)Math.Round((double)index * (stepCount - 1) / (speedCount - 1))
                : stepCount - 1;
            return (long)Math.Round(_device.speed.min + (stepIndex * step));
        }

        /// <summary>
        /// Reverses getSpeedValueForIndex. The raw value is turned into a step position clamped to
        /// the range, and that position is scaled to a speed index. For example, value 60 with min
        /// 0, step 1, 101 steps and five speeds gives round(60*4/100) = round(2.4) = 2, which is
        /// Medium.
        /// </summary>
        private FanSpeed currentManualSpeed()
        {
            // Off is reported whenever the device is off or no manual speeds were linked, whatever
            // the speed value.
            if (!_device.isOn || _availableFanSpeeds.Count == 0) return FanSpeed.Off;
            double step = _device.speed.step > 0 ? _device.speed.step : 1;
            long stepCount = getSpeedStepCount();
            long stepIndex = (long)Math.Round((_device.speed.value - _device.speed.min) / step);
            stepIndex = Math.Max(0, Math.Min(stepCount - 1, stepIndex));
            int speedCount = _availableFanSpeeds.Count;
            int speedIndex = stepCount > 1
                ? (int)Math.Round((double)stepIndex * (speedCount - 1) / (stepCount - 1))
                : speedCount - 1;
            // The final clamp keeps the index inside the list even when rounding lands at an edge.
            return _availableFanSpeeds[Math.Max(0, Math.Min(speedCount - 1, speedIndex))];
        }
        #endregion

        #region | LinkFanDirection | . . . [ Private Functions ]
        /// <summary>
        /// Creates the REVERSE property. The REVERSE action sets reverse to true and the DEFAULT
        /// action sets it to false.
        /// </summary>
        private void LinkFanDirection()
        {
            onConsole?.Invoke(string.Format("{0}: [{1}] Handling Direction Link", this.GetType().Name, _device.Name));
            _owner.Properties[CPLLCID.REVERSE] = new SOLNOTECProperty<bool>(_owner, CPLLCID.REVERSE, isHidden: false, isWriteable: true);
            SOLNOTECAction.UI(_owner, CPLLCID.REVERSE).onExecuted += handleActionReverseOn;
            SOLNOTECAction.UI(_owner, CPLLCID.DEFAULT).onExecuted += handleActionReverseOff;
        }
        /// <summary>
        /// Follows the same device-versus-simulated split as handleActionToggle, but raises no
        /// state-changed event.
        /// </summary>
        private void handleActionReverse(bool reverse)
        {
            onConsole?.Invoke(string.Format("{0}: [{1}] Handling Set Reverse to {2}, licensed = {3}", this.GetType().Name, _device.Name, reverse, _owner.isLicensed));
            if (!isLicensed()) return;
            if (_settings.isDevice) _device.setFanDirection(reverse);
            else
            {
                _device.isReverse = reverse;
                Update();
            }
        }
        #endregion

        #region | LinkFanPresets | . . . [ Private Functions ]
        /// <summary>
        /// Presets are linked and updated only when the flag is set and the list has at least one
        /// entry. Link and Update both use this check, so the PRESET property exists whenever
        /// Update writes it.
        /// </summary>
        private bool HasFanPresets()
        {
            return _device.hasPresets && _device.presets.Count > 0;
        }

        /// <summary>
        /// Each preset name serves as both the value and the label. The PRESET property and the
        /// action parameter both refer to AVAILABLE_PRESETS for their allowed values.
        /// </summary>
        private void LinkFanPresets()
        {
            onConsole?.Invoke(string.Format("{0}: Device {1} Handling PRESETS Link with presets: [{2}]", this.GetType().Name, _device.Name, string.Join(", ", _device.presets)));
            List<Crestron.DeviceDrivers.EntityModel.Data.DriverEntityAvailableValue> availableValues = new List<Crestron.DeviceDrivers.EntityModel.Data.DriverEntityAvailableValue>();
            foreach (string preset in _device.presets)
            {
                availableValues.Add(CPLLCIO.CreateAvailableValue(preset, preset));
            }
            _owner.Properties[CPLLCID.AVAILABLE_PRESETS] = new SOLNOTECProperty<IEnumerable<Crestron.DeviceDrivers.EntityModel.Data.DriverEntityAvailableValue>>(_owner, CPLLCID.AVAILABLE_PRESETS, isHidden: false, isWriteable: true) { Value = availableValues };
            _owner.Properties[CPLLCID.PRESET] = new SOLNOTECProperty<string>(_owner, CPLLCID.PRESET, null, CPLLCID.AVAILABLE_PRESETS, isHidden: false, isWriteable: true);
            _owner.Actions[CPLLCID.PRESET] = new SOLNOTECAction(_owner, CPLLCID.PRESET);
            _owner.Actions[CPLLCID.PRESET].AddParameter<string>(SOLNOTECTag.PRESET, null, null, CPLLCID.AVAILABLE_PRESETS);
            _owner.Actions[CPLLCID.PRESET].Create();
            _owner.Actions[CPLLCID.PRESET].onExecuted += HandleSetPreset;
        }
        #endregion

        #region | handleInitialization | . . . [ Private Functions ]
        /// <summary>
        /// Starts polling, as Link does at the end of a successful link.
        /// </summary>
        public void handleInitialization()
        {
            try
            {
                onConsole?.Invoke(string.Format("{0}: Device {1} Handling Initialization", this.GetType().Name, _device.Name));
                _owner.startPolling();
            }
            catch (Exception ex)
            {
                onException?.Invoke(string.Format("{0}: Device {1} Handling Initialization", this.GetType().Name, _device.Name), ex);
            }
        }
        #endregion

        #region | Update | . . . [ Private Functions ]
        /// <summary>
        /// Copies the device's current state into the linked properties. It is called after Link,
        /// after local changes in simulated mode, and from outside the class.
        /// </summary>
        public void Update()
        {
            onConsole?.Invoke(string.Format("{0}: [{1}] Handling Device Status Update to (licensed: {2}, isOn: {3}, speed: {4}, Reverse: {5}, preset: {6}, available: {7})", GetType().Name, _device.Name, _owner.isLicensed, _device.isOn, _device.speed.value, _device.isReverse, _device.preset, _device.isAvailable));
            // Uses the owner's license flag alone rather than isLicensed, because isLicensed also
            // reads AVAILABLE, which this method is about to write.
            if (!_owner.isLicensed) return;
            try
            {
                // Groups the property writes into one batched change.
                using (_owner.Entity.PropertyChangeTracker.StartBatchedUpdate(suppressImmediateUpdate: false))
                {
                    ((SOLNOTECProperty<bool>)_owner.Properties[CPLLCID.AVAILABLE]).Value = _device.isAvailable;
                    // Returning inside the using block still ends the batch, so an unavailable
                    // device publishes only AVAILABLE = false.
                    if (!_device.isAvailable) return;
                    ((SOLNOTECProperty<bool>)_owner.Properties[CPLLCID.ON]).Value = _device.isOn;
                    if (_device.hasSetSpeed)
                    {
                        ((SOLNOTECProperty<FanSpeed>)_owner.Properties[CPLLCID.SPEED]).Value = currentManualSpeed();
                    }
                    // Each optional property is written only when its feature flag matches the one
                    // Link checked before creating it.
                    if (_device.hasDirection) ((SOLNOTECProperty<bool>)_owner.Properties[CPLLCID.REVERSE]).Value = _device.isReverse;
                    // An empty or null preset leaves the last published preset in place rather
                    // than clearing it.
                    if (HasFanPresets() && !string.IsNullOrEmpty(_device.preset))
                    {
                        ((SOLNOTECProperty<string>)_owner.Properties[CPLLCID.PRESET]).Value = _device.preset;
                    }
                }
            }
            catch (Exception ex)
            {
                onException?.Invoke(string.Format("{0}: Device {1} Issue Handling Device Status Update", this.GetType().Name, _device.Name), ex);
            }
        }
        #endregion

        #endregion

        #region . . . [ Action Handlers ] . . .
        /// <summary>
        /// Both toggle handlers ignore the action name and parameters.
        /// </summary>
        private void handleActionToggleOn(string action, IDictionary<string, DriverEntityValue> parameters) => handleActionToggle(true);
        private void handleActionToggleOff(string action, IDictionary<string, DriverEntityValue> parameters) => handleActionToggle(false);
        private void HandleSetSpeed(string action, IDictionary<string, DriverEntityValue> parameters)
        {
            try
            {
                // A missing or unreadable SPEED parameter throws here and is reported through the
                // catch block below.
                var speed = SOLNOTECAction.getType<FanSpeed>(parameters, SOLNOTECTag.SPEED);
                onConsole?.Invoke(string.Format("{0}: [{1}] Handling {2} to {3}, licensed = {4}", GetType().Name, _device.Name, CPLLCID.SPEED, speed, _owner.isLicensed));
                setSpeed(speed);
            }
            catch (Exception ex)
            {
                onException?.Invoke(string.Format("{0}: Device {1} Issue Handling Action", GetType().Name, _device.Name), ex);
            }
        }
        private void handleActionReverseOn(string action, IDictionary<string, DriverEntityValue> parameters) => handleActionReverse(true);
        private void handleActionReverseOff(string action, IDictionary<string, DriverEntityValue> parameters) => handleActionReverse(false);
        private void HandleSetPreset(string action, IDictionary<string, DriverEntityValue> parameters)
        {
            try
            {
                // The preset must exactly match an entry in the device's list. Unknown names and
                // unlicensed requests are dropped without a message.
                string preset = SOLNOTECAction.getString(parameters, SOLNOTECTag.PRESET);
                onConsole?.Invoke(string.Format("{0}: [{1}] Handling {2} to {3}, licensed = {4}", GetType().Name, _device.Name, CPLLCID.PRESET, preset, _owner.isLicensed));
                if (!isLicensed() || !_device.presets.Contains(preset)) return;
                if (_settings.isDevice) _device.setFanPreset(preset);
                else
                {
                    _device.preset = preset;
                    Update();
                }
            }
            catch (Exception ex)
            {
                onException?.Invoke(string.Format("{0}: Device {1} Issue Handling Preset Action", GetType().Name, _device.Name), ex);
            }
        }
        #endregion
    }
}
