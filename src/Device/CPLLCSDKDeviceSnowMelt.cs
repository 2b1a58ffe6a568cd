/*
 * Connects a snow-melt device object to a driver owner and its UI extension pieces. The
 * constructor builds the pieces: an optional enable/disable control, a screen, a PIN code, a text
 * display and two buttons. The establish methods register attributes, properties, actions and
 * events on the owner. Link wires console, exception and value callbacks, then paints the first
 * UI, and RetrieveAttributes reads saved configuration back. Later, update and updateUI push
 * device status into named owner properties, which every method here reads and writes through
 * casts. Both update methods return early while the owner has an error, is initializing or is
 * unlicensed.
 */
using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Extensions;
using Crestron.DeviceDrivers.SDK.EntityModel.UserInterface;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using DelegateApplyConfigurationItemValuesFunc = Crestron.DeviceDrivers.SDK.EntityModel.DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc;

namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceSnowMelt : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        /// <summary>
        /// The getter hands out the stored delegate only when the owner is testing, or when there
        /// is no owner (the null falls through to true), so every onConsole?.Invoke here is silent
        /// otherwise. Sub-pieces are given the stored field, not this getter.
        /// </summary>
        public Action<String> onConsole { get => _owner?.isTesting ?? true ? _onConsole : null; set => _onConsole = value; }
        private Action<String> _onConsole;
        /// <summary>
        /// Must be assigned before Link runs, because Link adds the delegate's current value to
        /// each piece's event; a null at that moment adds nothing.
        /// </summary>
        public Action<string, Exception> onException;
        /// <summary>
        /// Invoked inside establishAttributes between beginExtension and endExtension, so extra
        /// configuration items added here land in the same extension block.
        /// </summary>
        public Action addAttributes;
        internal SOLNOTECSnowMeltDevice _device;
        internal ICPLLCOwner _owner;
        internal CPLLCSDKDeviceSettings _settings;
        CPLLCSDKExtensionUIScreen _uiScreen;
        CPLLCSDKExtensionUIEnableDisable _uiEnableDisable;
        CPLLCSDKExtensionUIPinCode _uiPinCode;
        CPLLCSDKExtensionUITextDisplay _uiTextDisplay;
        CPLLCSDKExtensionUIButton _buttonUpdateMelt;
        CPLLCSDKExtensionUIButton _buttonResetMelt;
        /// <summary>
        /// Exists only after establishEvents runs with settings.hasEvents true; otherwise it stays
        /// null and update skips it through the null-conditional call.
        /// </summary>
        SOLNOTECChangeEvent _meltEvent;
        /// <summary>
        /// Status text per mode; a mode missing from this map makes modeDisplay return an empty
        /// string.
        /// </summary>
        static readonly Dictionary<SOLNOTECSnowMeltMode, String> _modeDisplays = new Dictionary<SOLNOTECSnowMeltMode, String>()
        {
            {SOLNOTECSnowMeltMode.off, "SYSTEM OFF"},
            {SOLNOTECSnowMeltMode.idle, "SYSTEM IDLE"},
            {SOLNOTECSnowMeltMode.melting,"SYSTEM MELTING"}
        };

        /// <summary>
        /// Event ids are removed and registered again on each establishEvents call, so both names
        /// must stay in step with the SOLNOTECChangeEvent built there.
        /// </summary>
        public const String ceStarted = "ceMeltStarted";
        public const String ceStopped = "ceMeltStopped";

        /// <summary>
        /// Configuration key shared by establishAttributes, which writes it, and retrieveMeltGroup,
        /// which reads it; both must use the same key.
        /// </summary>
        public const String ioMeltGroup = "meltGroup";

        public CPLLCSDKDeviceSnowMelt(ICPLLCOwner owner, SOLNOTECSnowMeltDevice device)
		{
			try
			{
				_device = device;
				_owner = owner;
				_settings = owner.Settings;
				// The enable/disable piece is optional; everywhere else it is reached through ?.
				// and a missing piece counts as enabled (State defaults to true).
				if (_settings.hasEnableDisable) _uiEnableDisable = new CPLLCSDKExtensionUIEnableDisable(_owner, "ieFeedback", 0);
				_uiScreen = new CPLLCSDKExtensionUIScreen(_owner, _device, _settings, 10);
				_uiPinCode = new CPLLCSDKExtensionUIPinCode(_owner, _device, _settings, 20);
				_uiTextDisplay = new CPLLCSDKExtensionUITextDisplay(_owner, "uiMainDisplay", 30, 2);
				_buttonUpdateMelt = createButton(40, "UPDATE MELT", CPLLCSDKUIX.uiIcons(eIconType.update));
				_buttonResetMelt = createButton(41, "RESET MELT", CPLLCSDKUIX.uiIcons(eIconType.reset));
			}
			catch (Exception ex)
			{
				onException?.Invoke("CPLLCSDKDevice() - " + _device?.Name + " - Construction problem!", ex);
			}
		}

		/// <summary>
		/// Buttons are built with no attributes and with an action, so they take part in
		/// establishActions and establishEvents but add nothing to configuration.
		/// </summary>
		internal CPLLCSDKExtensionUIButton createButton(int id, string title, string icon) => new CPLLCSDKExtensionUIButton(_owner, null, id, new CPLLCSDKUIXButton { text = title, uiText = title, icon = icon, active = true, hasAction = true, noAttributes = true });

		string temperatureUnit() => _device.useFahrenheit ? "F" : "C";

		/// <summary>
		/// Yields the fields at the moment of iteration, always update first and reset second; the
		/// Dispose, establish and initialize loops all walk this sequence.
		/// </summary>
		IEnumerable<CPLLCSDKExtensionUIButton> buttons()
        {
            yield return _buttonUpdateMelt;
            yield return _buttonResetMelt;
        }

        public void Dispose()
        {
            _uiEnableDisable?.Dispose();
            _uiScreen?.Dispose();
            _uiPinCode?.Dispose();
            _uiTextDisplay?.Dispose();
            foreach (CPLLCSDKExtensionUIButton button in buttons()) button?.Dispose();
        }

		/// <summary>
		/// Wiring must happen before updateUIInitialize and updateUI, so the first paint can log
		/// and report errors. Without an enable/disable piece, the UI is forced into its enabled
		/// layout here.
		/// </summary>
		public void Link()
		{
			try
			{
				onConsole?.Invoke($"CPLLCSDKDevice.Link() - {_device.Name} - Setting isTesting={_settings.isTesting}");
				if (_uiEnableDisable != null)
				{
					_uiEnableDisable.onConsole = _onConsole;
					_uiEnableDisable.onException += onException;
					_uiEnableDisable.onValueChanged += enableDisableValueChanged;
				}
				else
				{
					enableDisableUI(true);
				}
				_uiScreen.onConsole = _onConsole;
				_uiScreen.onException += onException;
				_uiTextDisplay.onConsole = _onConsole;
				_uiTextDisplay.onException += onException;
				_uiPinCode.onConsole = _onConsole;
				_uiPinCode.onException += onException;
				// The PIN piece is linked before its lock and unlock handlers are attached.
				_uiPinCode.Link(_settings.isTesting);
				_uiPinCode.onPinLocked += pinLockedResponse;
				_uiPinCode.onPinUnLocked += pinUnLockedResponse;
				linkButton(_buttonUpdateMelt, buttonUpdateMeltPressed);
				linkButton(_buttonResetMelt, buttonResetMeltPressed);
				updateUIInitialize();
				updateUI();
			}
			catch (Exception ex)
			{
				onException?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - Link problem!", ex);
			}
		}

		private void linkButton(CPLLCSDKExtensionUIButton uiButton, Action action)
        {
            uiButton.onConsole = _onConsole;
            uiButton.onException += onException;
            // The lambda calls whatever delegate was passed in, so each button runs only its own
            // device command.
            uiButton.onButtonPressed = () => action();
        }

        /// <summary>
        /// Relies on establishProperties having already created the "isLicensed" property, since
        /// the value is set through a cast of that entry.
        /// </summary>
        public void licenseStateChanged(bool state)
        {
            onConsole?.Invoke($"CPLLCSDKDevice.LicenseStateChanged() - {_device.Name} - INVOKED - to {state}");
            ((SOLNOTECProperty<bool>)_owner.Properties["isLicensed"]).Value = state;
        }

		/// <summary>
		/// Every attribute is registered between beginExtension and endExtension(func), and func
		/// receives the result. The melt group field offers the device's current value as its
		/// default and the device's min and max as bounds.
		/// </summary>
		public void establishAttributes(DelegateApplyConfigurationItemValuesFunc func)
		{
			try
			{
				onConsole?.Invoke($"CPLLCSDKDevice.EstablishAttributes() - {_device.Name} - {_owner.isTesting}");
				_owner.beginExtension(true, false);
				_uiScreen.establishAttributes();
				_uiPinCode.establishAttributes();
				_uiEnableDisable?.establishAttributes();
				if (_device.hasMeltGroup)
				{
					_owner.Configuration.addNumber(ioMeltGroup, "Melt Group", "Melt group number", (int)_device.meltGroup.value, (int)_device.meltGroup.min, (int)_device.meltGroup.max, false, false);
				}
				addAttributes?.Invoke();
				_owner.endExtension(func);
			}
			catch (Exception ex)
			{
				onException?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - EstablishAttributes PROBLEM", ex);
			}
		}

        /// <summary>
        /// The PIN piece is read first, so settings.hasPin is current before enableDisableUI builds
        /// the header that shows it.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - RetrieveAttributes() - Start");
            _uiPinCode?.retrieveAttributes();
            _settings.hasPin = _uiPinCode?.hasPinCode ?? false;
            _uiScreen?.retrieveAttributes();
            _uiEnableDisable?.retrieveAttributes();
            enableDisableUI(_uiEnableDisable?.State ?? true);
            retrieveMeltGroup();
        }

        /// <summary>
        /// A stored value outside the device range is replaced by the current value. Example: with
        /// min 1, max 8 and current 3, a stored 12 keeps 3, while a stored 5 is applied.
        /// </summary>
        private void retrieveMeltGroup()
        {
            if (!_device.hasMeltGroup) return;
            // The long from configuration is narrowed to int before the range check.
            var value = (int)_owner.Configuration.getLong(ioMeltGroup);
            var meltGroup = _device.meltGroup;
            onConsole?.Invoke(string.Format("{0}.RetrieveAttributes() - {1} - meltGroup={2}, value={3}", "CPLLCSDKDevice", _device.Name, value, meltGroup.value));
            if (value < meltGroup.min || value > meltGroup.max)
                value = (int)meltGroup.value;
            meltGroup.value = value;
            _device.setMeltGroup(value);
        }

        /// <summary>
        /// Creates "isLicensed" with Value true; update and licenseStateChanged later overwrite it
        /// through a cast, so this must run first.
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - EstablishProperties()");
                _owner.Base.establishPropertiesUI();
                _owner.Base.establishPropertiesMain();
                _owner.Properties["isLicensed"] = new SOLNOTECProperty<bool>(_owner, "isLicensed", null, null, null, null, false, true, false, null, null){Value = true};
                _uiEnableDisable?.establishProperties();
                _uiPinCode?.establishProperties();
                _uiTextDisplay.establishProperties();
                // Unlike the Dispose loop, this loop has no null check, so both buttons must
                // exist.
                foreach (CPLLCSDKExtensionUIButton button in buttons()) button.establishProperties();
            }
            catch (Exception ex)
            {
                onException?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - EstablishProperties()", ex);
            }
        }

		/// <summary>
		/// Button actions are registered only when the device supports start and stop; otherwise
		/// neither button gets an action.
		/// </summary>
		public void establishActions()
		{
			onConsole?.Invoke($"CPLLCSDKDevice.EstablishActions() - {_device.Name} - hasStartStop={_device.hasStartStop}");
			_uiEnableDisable?.establishActions();
			_uiPinCode?.establishActions();
			if (_device.hasStartStop)
			{
				foreach (CPLLCSDKExtensionUIButton item in buttons())
				{
					item.establishActions();
				}
			}
		}

        /// <summary>
        /// Old events are removed and _meltEvent cleared first, so calling this again does not
        /// leave duplicate registrations.
        /// </summary>
        public void establishEvents()
        {
            try
            {
                onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - EstablishEvents Error");
                _uiEnableDisable?.establishEvents();
                _uiPinCode?.establishEvents();
                SOLNOTECEvent.Remove(_owner, ceStarted);
                SOLNOTECEvent.Remove(_owner, ceStopped);
                _meltEvent = null;
                // With events turned off, the method stops here, so button events and the melt
                // change event are never created.
                if (!_settings.hasEvents) return;
                if (_device.hasStartStop)
                {
                    foreach (CPLLCSDKExtensionUIButton button in buttons()) button.establishEvents();
                }
                // Update(isMelting) on this object switches between the started and stopped event
                // ids.
                _meltEvent = new SOLNOTECChangeEvent(_owner, CPLLCSDKDeviceSnowMelt.ceStarted, "CeStarted", CPLLCSDKDeviceSnowMelt.ceStopped, "CeStopped"){onConsole = _onConsole, onException = onException};
            }
            catch (Exception ex)
            {
                onException?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - EstablishEvents Error", ex);
            }
        }

        /// <summary>
        /// Pushes the device state once at start; update still returns early while the owner
        /// reports it is initializing.
        /// </summary>
        public void handleInitialization()
        {
            onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - HandleInitialization() - Start");
            update();
        }

        void enableDisableValueChanged(bool enabled)
        {
            onConsole?.Invoke($"CPLLCSDKDevice.EnableDisableValueChanged() - {_device.Name} - {enabled}");
            enableDisableUI(enabled);
        }

        void pinLockedResponse()
        {
            onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - PinLockedResponse() - Start");
            _settings.hasPin = _uiPinCode.hasPinCode;
        }

        void pinUnLockedResponse()
        {
            onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - PinUnLockedResponse() - Start");
            _settings.hasPin = _uiPinCode.hasPinCode;
        }

        /// <summary>
        /// When enabled, the full main screen is used and the enable/disable markup is blank. When
        /// disabled, a bare page is used and the enable/disable control markup is shown instead.
        /// </summary>
        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke($"CPLLCSDKDevice.EnableDisableUI() - {_device.Name} - state={state}");
            string uiMainScreen = state ? openUIMainScreen() : disabledUIMainScreen();
            string uiEnableDisable = state ? string.Empty : CPLLCSDKUIX.uiEnableDisable("isEnabled");
            // The batch makes the screen and enable/disable properties change together.
            using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)_owner.Properties["uiMainScreen"]).Value = uiMainScreen;
                ((SOLNOTECProperty<string>)_owner.Properties["uiEnableDisable"]).Value = uiEnableDisable;
            }
            updateModeDisplay(state);
        }

        string openUIMainScreen()
        {
            onConsole?.Invoke($"CPLLCSDKDevice.OpenUIMainScreen() - {_device.Name} - hasHome={_settings.hasHome}, hasRoom={_settings.hasRoom}, hasTileOnly={_settings.hasTileOnly}, hasPin={_settings.hasPin}, hasStartStop={_device.hasStartStop}");
            // The two buttons appear as a group only when the device supports start and stop.
            var uiStartStopButton = !_device.hasStartStop ? string.Empty :
                CPLLCSDKUIX.uiButtonGroupBegin(18) + _buttonUpdateMelt.createUI(21) + _buttonResetMelt.createUI(21) + CPLLCSDKUIX.uiButtonGroupEnd(18);
            return CPLLCSDKUIX.uiHeader(_settings.hasHome, _settings.hasRoom, false, _settings.hasTileOnly, _settings.hasPin) + 
                    CPLLCSDKUIX.uiPageBegin("Main", true) + 
                        _uiPinCode?.createUI(15) + 
                        CPLLCSDKUIX.uiControlGroupBegin("Main", 12) + 
                            _uiTextDisplay.createUI(15) +
                            uiStartStopButton + 
                        CPLLCSDKUIX.uiControlGroupEnd(12) +  
                    CPLLCSDKUIX.uiPageEnd() + 
                    CPLLCSDKUIX.uiFooter(string.Empty);
        }

        string disabledUIMainScreen()
        {
            onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - DisabledUIMainScreen() - START");
            return CPLLCSDKUIX.uiHeader(_settings.hasHome, _settings.hasRoom) + 
            CPLLCSDKUIX.uiPageBegin("Main", true) + 
            CPLLCSDKUIX.uiPageEnd() + 
            CPLLCSDKUIX.uiFooter(string.Empty);
        }

        /// <summary>
        /// When disabled, the fixed text "navMeltSnow" replaces the status; the icon follows
        /// isMelting whatever the enabled state.
        /// </summary>
        void updateModeDisplay(bool enabled)
        {
            var modeText = enabled ? mainModeDisplay() : "navMeltSnow";
            var icon = _device.isMelting ? _settings.iconClose : _settings.iconOpen;
            onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - uiMainModeDisplay=" + modeText + ", uiIcon=" + icon);
            using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)_owner.Properties["uiIcon"]).Value = icon;
                ((SOLNOTECProperty<string>)_owner.Properties["uiTitle"]).Value = _settings.uiTitle;
                ((SOLNOTECProperty<string>)_owner.Properties["uiMainModeDisplay"]).Value = modeText;
                ((SOLNOTECProperty<string>)_owner.Properties["uiModeMenuDisplay"]).Value = modeText;
            }
        }

        /// <summary>
        /// Unavailability takes priority over the mode map.
        /// </summary>
        string modeDisplay()
        {
            if (!_device.isAvailable) return "SYSTEM UNAVAILABLE";
            string text;
            if (!_modeDisplays.TryGetValue(_device.mode, out text)) return string.Empty;
            return text;
        }

        string mainModeDisplay()
        {
            string text = modeDisplay();
            if (!_device.isAvailable || !_device.hasSlabTemp)
                return text;
            // Example: idle with a slab at 40 in Fahrenheit gives "SYSTEM IDLE - 40&deg;F"; &deg;
            // is the HTML degree entity.
            return string.Format("{0} - {1}&deg;{2}", text, _device.slabTemp, temperatureUnit());
        }

        /// <summary>
        /// Uses the same guard as updateUI. The "isLicensed" property is set to the device's
        /// availability. The display gets four lines: status, slab, outdoor and a blank.
        /// </summary>
        public void update()
        {
            onConsole?.Invoke(string.Format("{0}.Update() - {1} - Status={2}, runningTemp={3}, outdoorTemp={4}", "CPLLCSDKDevice", _device.Name, _device.mode, _device.slabTemp, _device.outdoorTemp));
            if (_owner.Base._hasError || _owner.initializing || !_owner.isLicensed)
                return;
            try
            {
                using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
                {
                    ((SOLNOTECProperty<bool>)_owner.Properties["isLicensed"]).Value = _device.isAvailable;
                    // Example: with no slab sensor this line is empty; with 35 in Celsius it reads
                    // "Slab Temp - 35&deg;C".
                    var meltDisplay = !_device.hasSlabTemp ? string.Empty : $"Slab Temp - {_device.slabTemp}&deg;{temperatureUnit()}";
                    var ambientDisplay = !_device.hasOutdoorTemp ? string.Empty : $"Outdoor Temp - {_device.outdoorTemp}&deg;{temperatureUnit()}";
                    _uiTextDisplay.setText(modeDisplay(), meltDisplay, ambientDisplay, string.Empty);
                    updateButtons();
                }
                updateModeDisplay(_uiEnableDisable?.State ?? true);
                // While the mode is off, the melt event is not updated, so no started or stopped
                // event fires.
                if (_device.mode != SOLNOTECSnowMeltMode.off)
                    _meltEvent?.Update(_device.isMelting);
            }
            catch (Exception ex)
            {
                onException?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - Update problem!", ex);
            }
        }

        /// <summary>
        /// Keeps each button's text and icon. The last argument is true for update only when the
        /// device is available and not melting, and for reset only when it is available and
        /// enabled.
        /// </summary>
        void updateButtons()
        {
            if (!_device.hasStartStop) return;
            bool isAvailable = _device.isAvailable;
            _buttonUpdateMelt.updateUI(_buttonUpdateMelt.Value.text, _buttonUpdateMelt.Value.icon, true, isAvailable && !_device.isMelting);
            _buttonResetMelt.updateUI(_buttonResetMelt.Value.text, _buttonResetMelt.Value.icon, true, isAvailable && _device.isEnabled);
        }

        /// <summary>
        /// Sets owner.isInitialized at the end, so updateUI calls this again only if that flag is
        /// cleared.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - UpdateUIInitialize() - " + _settings.uiTitle);
            using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)_owner.Properties["uiTitle"]).Value = _settings.uiTitle;
                _uiEnableDisable?.initializeUI();
                _uiPinCode?.initializeUI();
                _uiTextDisplay.initializeUI();
                foreach (CPLLCSDKExtensionUIButton button in buttons()) button.initializeUI();
                updateButtons();
            }
            updateModeDisplay(_uiEnableDisable?.State ?? true);
            _owner.isInitialized = true;
        }

        /// <summary>
        /// After the guard, it runs the one-time initialization if needed, then refreshes the PIN
        /// piece inside a batch.
        /// </summary>
        public void updateUI()
        {
            try
            {
                onConsole?.Invoke(string.Format("{0}.UpdateUI() - {1} - HasError={2}, Initializing={3}, isLicensed={4}, isEnabled={5}", "CPLLCSDKDevice", (object)_device.Name, (object)_owner.Base._hasError, (object)_owner.initializing, (object)_owner.isLicensed, (object)_owner.isEnabled));
                if (_owner.Base._hasError || _owner.initializing || !_owner.isLicensed)
                    return;
                if (!_owner.isInitialized)
                    updateUIInitialize();
                using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
                {
                    _uiPinCode?.updateUI(true, true);
                }
            }
            catch (Exception ex)
            {
                onException?.Invoke("CPLLCSDKDevice() - " + _device.Name + " - Problem!", ex);
            }
        }

        /// <summary>
        /// The update button starts the melt, and the reset button below stops it.
        /// </summary>
        void buttonUpdateMeltPressed() => _device.setStart();

        void buttonResetMeltPressed() => _device.setStop();
    }
}
