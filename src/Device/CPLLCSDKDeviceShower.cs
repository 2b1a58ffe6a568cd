/*
 * Connects a shower device to a set of UI controls: a gauge, a text display, on/off buttons, a
 * temperature slider, up to ten preset buttons, and optional PIN and enable/disable extensions.
 * The constructor builds the controls. The owner then calls Link to wire control callbacks to
 * device commands, and the establish methods to register attributes, properties, actions and
 * events. After that, update copies device state into the owner's properties inside batched
 * updates. Temperatures are converted between the device's native unit and the display unit in
 * both directions. Mode changes fire one feedback event per mode.
 */
using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using static SOLNOTEC.BaseClass.SOLNOTECShowerDevice;
using UIX = SOLNOTEC.SDK.Extension.CPLLCSDKUIX;

namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceShower : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {

        /// <summary>
        /// Number of preset buttons created. It is also passed to the screen extension.
        /// </summary>
        public const int cMaximum = 10;

        public Action<string> onConsole
        {
            // Console output is passed through only while the owner is in testing mode, or when
            // there is no owner yet. Otherwise callers see null and their `?.Invoke` calls do
            // nothing.
            get => (owner?.isTesting ?? true) ? _onConsole : null;
            set => _onConsole = value;
        }

        private Action<string> _onConsole;
        public Action<string, Exception> onException;
        public Action addAttributes;

        internal SOLNOTECShowerDevice device
        {
            get => _device;
            set => _device = value;
        }

        private SOLNOTECShowerDevice _device;

        internal ICPLLCOwner owner
        {
            get => _owner;
            set => _owner = value;
        }

        ICPLLCOwner _owner;

        internal CPLLCSDKDeviceSettings settings
        {
            get => _settings;
            set => _settings = value;
        }

        private CPLLCSDKDeviceSettings _settings;

        private CPLLCSDKExtensionUIScreen screen
        {
            get => _screen;
            set => _screen = value;
        }

        private CPLLCSDKExtensionUIScreen _screen;

        private CPLLCSDKExtensionUIEnableDisable enableDisable
        {
            get => _enableDisable;
            set => _enableDisable = value;
        }

        private CPLLCSDKExtensionUIEnableDisable _enableDisable;

        private CPLLCSDKExtensionUIPinCode pinCode
        {
            get => _pinCode;
            set => _pinCode = value;
        }

        private CPLLCSDKExtensionUIPinCode _pinCode;

        private CPLLCSDKExtensionUIRadialGauge<long> gauge
        {
            get => _gauge;
            set => _gauge = value;
        }

        private CPLLCSDKExtensionUIRadialGauge<long> _gauge;

        private CPLLCSDKExtensionUITextDisplay display
        {
            get => _display;
            set => _display = value;
        }

        private CPLLCSDKExtensionUITextDisplay _display;

        private CPLLCSDKExtensionUIButton on
        {
            get => _on;
            set => _on = value;
        }

        private CPLLCSDKExtensionUIButton _on;

        private CPLLCSDKExtensionUIButton off
        {
            get => _off;
            set => _off = value;
        }

        private CPLLCSDKExtensionUIButton _off;

        private CPLLCSDKExtensionUISlider<long> slider
        {
            get => _slider;
            set => _slider = value;
        }

        private CPLLCSDKExtensionUISlider<long> _slider;

        private List<CPLLCSDKExtensionUIButton> QuickButtons
        {
            get => _quickButtons;
            set => _quickButtons = value;
        }

        /// <summary>
        /// Starts as an empty list so the constructor can add buttons without a null check.
        /// </summary>
        private List<CPLLCSDKExtensionUIButton> _quickButtons = new List<CPLLCSDKExtensionUIButton>();


        private SOLNOTECShowerMode lastMode
        {
            get => _lastMode;
            set => _lastMode = value;
        }

        /// <summary>
        /// Last mode seen by updateEvents, so a feedback event fires only when the mode changes.
        /// </summary>
        private SOLNOTECShowerMode _lastMode;

        /// <summary>
        /// Creates every control with a fixed numeric id: enable/disable 0, PIN 20, display 30, on
        /// 40, off 41, slider 50, gauge 60, presets 100 and up. Any exception is caught and
        /// reported instead of being thrown.
        /// </summary>
        public CPLLCSDKDeviceShower(ICPLLCOwner owner, SOLNOTECShowerDevice device)
        {
            try
            {
                this.device = device;
                this.owner = owner;
                settings = owner.Settings;

                if (settings.hasEnableDisable)
                {
                    enableDisable = new CPLLCSDKExtensionUIEnableDisable(this.owner, "Enable", 0);
                }

                screen = new CPLLCSDKExtensionUIScreen(this.owner, this.device, settings, cMaximum);

                pinCode = new CPLLCSDKExtensionUIPinCode(this.owner, this.device, settings, 20);

                // The gauge uses the widened minimum and maximum below, so its scale always
                // reaches at least 10 °C or 50 °F at the low end.
                gauge = new CPLLCSDKExtensionUIRadialGauge<long>(this.owner, "Gauge", 60, minimum, maximum, 3);

                display = new CPLLCSDKExtensionUITextDisplay(this.owner, "Display", 30, 3);

                on = createButton(40, "Ready", "t-drop");

                off = createButton(41, "Off", "power");

                slider = createSlider(50, "Temperature");

                // Loops from 1 to cMaximum, so ids run 100 to 109 with labels "Preset 1" to
                // "Preset 10".
                for (int i = 1; i <= cMaximum; i++)
                {
                    QuickButtons.Add(createButton(100 + i - 1, $"Preset {i}", String.Empty));
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"ERROR: {this.device?.Name} constructor", e);
            }
        }

        /// <summary>
        /// Display text for each mode. modeText returns an empty string for any mode not listed
        /// here, and establishEvents creates one feedback event per entry.
        /// </summary>
        private static readonly Dictionary<SOLNOTECShowerMode, string> modes = new Dictionary<SOLNOTECShowerMode, string>
        {
            {SOLNOTECShowerMode.off, "Off"},
            {SOLNOTECShowerMode.adjusting, "Adjusting"},
            {SOLNOTECShowerMode.almostReady, "Almost Ready"},
            {SOLNOTECShowerMode.ready, "Ready"},
            {SOLNOTECShowerMode.paused, "Paused"},
        };

        private CPLLCSDKExtensionUIButton createButton(int id, string text, string icon)
        {
            return new CPLLCSDKExtensionUIButton(owner, null, id, new CPLLCSDKUIXButton
            {
                text = text,
                uiText = text,
                icon = icon,
                active = true,
                hasAction = true,
                noAttributes = true
            });
        }

        private CPLLCSDKExtensionUISlider<long> createSlider(int id, string label)
        {
            CPLLCSDKExtensionUISlider<long> s = new CPLLCSDKExtensionUISlider<long>(owner, label, id, String.Empty)
            {
                Label = label,
                hasSave = false,
                useGroup = false,
                Format = "0" + temperatureUnits()
            };

            // Rounds the minimum up and the maximum down so every whole step stays inside the
            // device's range. For example, a device range of 35.5–44.5 gives a slider range of
            // 36–44.
            s.setRange((long)Math.Ceiling(convertTemperature(device.targetTemp.min)), (long)Math.Floor(convertTemperature(device.targetTemp.max)), 1L);

            return s;
        }

        /// <summary>
        /// Lower gauge bound: the smaller of a fixed floor (10 in Celsius, 50 in Fahrenheit) and
        /// the converted device minimum rounded down. A device minimum of 30 °C therefore gives 10.
        /// </summary>
        private long minimum => Math.Min(celsius ? 10L : 50L, (long)Math.Floor(convertTemperature(device.targetTemp.min)));

        private long maximum => (long)Math.Ceiling(convertTemperature(device.targetTemp.max));

        /// <summary>
        /// Display unit choice comes from settings, which receive whether the device itself works
        /// in Celsius.
        /// </summary>
        private bool celsius => settings.isCelsius(!device.useFahrenheit);

        private string temperatureUnits()
        {
            return celsius ? "°C" : "°F";
        }

        /// <summary>
        /// Converts a device-native value to the display unit. When both units match, the value
        /// passes through unchanged. Otherwise 40 °C becomes 104 °F, or 104 °F becomes 40 °C.
        /// </summary>
        private double convertTemperature(double value)
        {
            if (celsius == !device.useFahrenheit) return value;

            if (!celsius) return value * 9d / 5d + 32d;

            return (value - 32d) * 5d / 9d;
        }

        /// <summary>
        /// Inverse of convertTemperature, used to send display values back to the device, for
        /// example 104 °F shown to the user becomes 40 °C for a Celsius device.
        /// </summary>
        private double convertTemperatureToDevice(double value)
        {
            if (celsius == !device.useFahrenheit) return value;

            if (!celsius) return (value - 32d) * 5d / 9d;

            return value * 9d / 5d + 32d;
        }

        /// <summary>
        /// Yields on, off, then the presets in order. Disposal and every per-button registration
        /// step go through this sequence.
        /// </summary>
        private IEnumerable<CPLLCSDKExtensionUIButton> allButtons()
        {
            yield return on;
            yield return off;
            foreach (CPLLCSDKExtensionUIButton b in QuickButtons) yield return b;
        }

        /// <summary>
        /// Null-conditional calls let disposal work even if the constructor stopped partway after
        /// an exception.
        /// </summary>
        public void Dispose()
        {
            enableDisable?.Dispose();
            screen?.Dispose();
            pinCode?.Dispose();
            gauge?.Dispose();
            display?.Dispose();
            slider?.Dispose();
            foreach (CPLLCSDKExtensionUIButton b in allButtons()) b?.Dispose();
        }


        /// <summary>
        /// Wires console and exception callbacks into each control. The ordering is deliberate: the
        /// PIN extension is linked before its lock and unlock handlers are added, and button and
        /// slider callbacks are connected before the UI is built. The final initialize-then-update
        /// sequence means updateUI sees owner.isInitialized already set.
        /// </summary>
        public void Link()
        {
            try
            {
                onConsole?.Invoke($"LINK: Version: {cVersion}, Name: {device.Name}, Testing: {settings.isTesting}");

                if (enableDisable != null)
                {
                    enableDisable.onConsole = _onConsole;
                    enableDisable.onException += onException;
                    enableDisable.onValueChanged += enableDisableValueChanged;
                }
                else enableDisableUI(true);

                screen.onConsole = _onConsole;
                screen.onException += onException;

                gauge.onConsole = _onConsole;
                gauge.onException += onException;

                display.onConsole = _onConsole;
                display.onException += onException;

                pinCode.onConsole = _onConsole;
                pinCode.onException += onException;
                pinCode.Link(settings.isTesting);

                pinCode.onPinLocked += PinLocked;

                pinCode.onPinUnLocked += PinUnlocked;

                link(on, onAction);

                link(off, offAction);

                for (int i = 0; i < QuickButtons.Count; i++)
                {
                    // Copies the 1-based preset number into a per-iteration local, because all
                    // iterations of a `for` loop share one `i`. Capturing `i` directly would make
                    // every button send the final value.
                    int preset = i + 1;

                    void presetAction()
                    {
                        device.setPreset(preset);
                    }

                    link(QuickButtons[i], presetAction);
                }

                slider.onConsole = _onConsole;
                slider.onException += onException;
                // Assignment rather than +=, so calling Link again replaces the slider handler
                // instead of stacking it.
                slider.onValueChanged = sliderValueChanged;

                updateUIInitialize();

                updateUI();
            }
            catch (Exception e)
            {
                onException?.Invoke($"ERROR: {device.Name} link", e);
            }
        }

        /// <summary>
        /// Gives a button the shared console and exception callbacks and routes its press to the
        /// action. Assigning onButtonPressed replaces any earlier handler.
        /// </summary>
        private void link(CPLLCSDKExtensionUIButton button, Action action)
        {
            button.onConsole = _onConsole;
            button.onException += onException;

            button.onButtonPressed = buttonPressed;

            void buttonPressed()
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Writes the licence state into the licensed property that establishProperties creates.
        /// variablesChange later overwrites the same property with device availability.
        /// </summary>
        public void licenseStateChanged(bool state)
        {
            onConsole?.Invoke($"LICENSED: Version: {cVersion}, Name: {device.Name}, State: {state}");

            ((SOLNOTECProperty<bool>)owner.Properties[cPropertyLicensed]).Value = state;
        }

        /// <summary>
        /// Attribute registration is bracketed by owner.beginExtension and
        /// owner.endExtension(func). Screen, PIN and enable/disable attributes, plus anything added
        /// through the addAttributes callback, are registered in between.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke($"ATTRIBUTES: Version: {cVersion}, Name: {device.Name}, Testing: {owner.isTesting}");

                owner.beginExtension(true, false);

                screen.establishAttributes();

                pinCode.establishAttributes();

                enableDisable?.establishAttributes();

                addAttributes?.Invoke();

                owner.endExtension(func);
            }

            catch (Exception e)
            {
                onException?.Invoke($"ERROR: {device.Name} attributes", e);
            }
        }

        /// <summary>
        /// Reads stored attribute values back, copies the PIN state into settings, and rebuilds the
        /// page as enabled or disabled. When there is no enable/disable extension, the page is
        /// enabled.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"RETRIEVE: {device.Name}");

            pinCode?.retrieveAttributes();
            settings.hasPin = pinCode?.hasPinCode ?? false;

            screen?.retrieveAttributes();

            enableDisable?.retrieveAttributes();
            enableDisableUI(enableDisable?.State ?? true);
        }


        /// <summary>
        /// Base UI and main properties are created first, then the licensed property (starting
        /// true), then one set per control.
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke($"PROPERTIES: {device.Name}");

                owner.Base.establishPropertiesUI();

                owner.Base.establishPropertiesMain();

                owner.Properties[cPropertyLicensed] = new SOLNOTECProperty<bool>(owner, cPropertyLicensed, null, null, null, null, false, true, false, null, null) {Value = true};

                enableDisable?.establishProperties();

                pinCode?.establishProperties();

                gauge.establishProperties();

                display.establishProperties();

                slider.establishProperties();

                foreach (CPLLCSDKExtensionUIButton b in allButtons()) b.establishProperties();
            }
            catch (Exception e)
            {
                onException?.Invoke($"ERROR: {device.Name} establish properties", e);
            }
        }


        /// <summary>
        /// Registers actions for the enable/disable and PIN extensions, the slider, and every
        /// button.
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke($"ACTIONS: {device.Name}");

            enableDisable?.establishActions();
            pinCode?.establishActions();

            slider.establishActions();

            foreach (CPLLCSDKExtensionUIButton b in allButtons()) b.establishActions();
        }

        /// <summary>
        /// Removes all mode events before checking hasEvents. Turning events off therefore clears
        /// earlier registrations, and turning them on re-creates them without duplicates. Button
        /// events are registered only when hasEvents is set.
        /// </summary>
        public void establishEvents()
        {
            try
            {
                onConsole?.Invoke($"EVENTS: {device.Name}");

                enableDisable?.establishEvents();
                pinCode?.establishEvents();


                foreach (KeyValuePair<SOLNOTECShowerMode, string> pair in modes)
                {
                    SOLNOTECEvent.Remove(owner, modeID(pair.Key));
                }

                if (!settings.hasEvents) return;


                foreach (CPLLCSDKExtensionUIButton b in allButtons()) b.establishEvents();

                foreach (KeyValuePair<SOLNOTECShowerMode, string> pair in modes)
                {
                    owner.Events[modeID(pair.Key)] = new SOLNOTECEvent(owner, modeID(pair.Key), $"Feedback {pair.Value}", true);
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"ERROR: {device.Name} establish events", e);
            }
        }

        /// <summary>
        /// Builds the event key from the property base plus the mode's enum name, for example the
        /// base followed by "_event_ready".
        /// </summary>
        private static string modeID(SOLNOTECShowerMode item)
        {
            return $"{cPropertyBase}_event_{item}";
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. On a change it triggers the event for the new
        /// mode, but only if establishEvents registered it; when events are disabled nothing fires.
        /// </summary>
        private void updateEvents()
        {
            onConsole?.Invoke($"MODES: Version: {cVersion}, Name: {device.Name}, Last: {lastMode}, Current: {device.mode}");

            if (device.mode == lastMode) return;

            lastMode = device.mode;

            string id = modeID(device.mode);

            if (owner.Events.ContainsKey(id)) owner.Events[id].Trigger();
        }

        public void handleInitialization()
        {
            onConsole?.Invoke($"INITIAL: {device.Name}");

            update();
        }

        /// <summary>
        /// Enabled shows the full control page with no extra style. Disabled shows an empty page
        /// and applies the "bti-clear-icon" style. Both properties change in one batch, and the
        /// title and icon are then refreshed.
        /// </summary>
        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke($"DISABLEUI: Version: {cVersion}, Name: {device.Name}, State: {state}");

            string uiText = state ? initializeText() : disableText();

            string uiStyle = state ? String.Empty : "bti-clear-icon";

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)owner.Properties[cPropertyUIInitializeText]).Value = uiText;

                ((SOLNOTECProperty<string>)owner.Properties[cPropertyUIStyle]).Value = uiStyle;
            }

            updateText(state);
        }

        private string initializeText()
        {
            onConsole?.Invoke($"INITIALIZE: Version: {cVersion}, Name: {device.Name}, Home: {settings.hasHome}, Room: {settings.hasRoom}, Tile: {settings.hasTileOnly}, Pin: {settings.hasPin}");

            // On and off share one button group.
            string onOffButtons =       UIX.uiButtonGroupBegin(18) + on.createUI(21) + off.createUI(21) + UIX.uiButtonGroupEnd(18);

            string presets = String.Empty;

            // Groups presets two per row. Ten buttons give five groups, and Math.Min keeps
            // GetRange inside the list when the count is odd, leaving a final group of one.
            for (int i = 0; i < QuickButtons.Count; i += 2)
            {
                presets += UIX.uiButtonGroupBegin(18) + String.Concat(QuickButtons.GetRange(i, Math.Min(2, QuickButtons.Count - i)).ConvertAll(b => b.createUI(21))) + UIX.uiButtonGroupEnd(18);
            }

            // Assembles the page as header, then PIN entry, then a control group holding gauge,
            // display, on/off row, slider and preset rows, then footer. With no PIN extension its
            // part concatenates as nothing.
            return UIX.uiHeader(settings.hasHome, settings.hasRoom, false, settings.hasTileOnly, settings.hasPin) + UIX.uiPageBegin(cPageName, true) + pinCode?.createUI(15) + UIX.uiControlGroupBegin(cControlGroupName, 12) + gauge.createUI(15) + display.createUI(15) + onOffButtons + slider.createUI(15) + presets + UIX.uiControlGroupEnd(12) + UIX.uiPageEnd() + UIX.uiFooter(String.Empty);
        }

        /// <summary>
        /// Header and an empty page only, with no controls.
        /// </summary>
        private string disableText()
        {
            onConsole?.Invoke($"DISABLE: {device.Name}");

            return UIX.uiHeader(settings.hasHome, settings.hasRoom) + UIX.uiPageBegin(cPageName, true) + UIX.uiPageEnd() + UIX.uiFooter(String.Empty);
        }

        /// <summary>
        /// The title is "Unassigned" when disabled. The icon follows the running state, not the
        /// enabled state. The same title goes to both the control text and the control button
        /// properties.
        /// </summary>
        private void updateText(bool enabled)
        {
            string title = enabled ? activeText() : "Unassigned";

            string icon = device.isRunning ? settings.iconClose : settings.iconOpen;

            onConsole?.Invoke($"ICON: {device.Name}, Title: {title}, Icon: {icon}");

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)owner.Properties[cPropertyUIIcon]).Value = icon;

                ((SOLNOTECProperty<string>)owner.Properties[cPropertyUITitle]).Value = settings.uiTitle;

                ((SOLNOTECProperty<string>)owner.Properties[cPropertyUIControlText]).Value = title;

                ((SOLNOTECProperty<string>)owner.Properties[cPropertyUIControlButton]).Value = title;
            }
        }

        private string modeText()
        {
            // Availability is checked before the mode, so an unavailable device always reads
            // "Unavailable" whatever its mode.
            if (!device.isAvailable) return "Unavailable";

            if (!modes.TryGetValue(device.mode, out string s)) return String.Empty;

            return s;
        }

        private string activeText()
        {
            string s = modeText();

            // Temperature is appended only when the device is both available and running, for
            // example "Ready at 38.5°C". Otherwise only the mode text is returned.
            if (!(device.isAvailable && device.isRunning)) return s;

            return $"{s} at {Math.Round(convertTemperature(device.currentTemp), 1)}{temperatureUnits()}";
        }

        /// <summary>
        /// Skipped while the owner has an error, is still initializing, or is unlicensed. Property
        /// changes are batched, then the title, icon and mode events follow.
        /// </summary>
        public void update()
        {
            onConsole?.Invoke($"UPDATE: Version: {cVersion}, Name: {device.Name}, Mode: {device.mode}, Current: {device.currentTemp}, Target: {device.targetTemp.value}, Active: {device.activeName}");

            if (owner.Base._hasError || owner.initializing || !owner.isLicensed) return;

            try
            {
                using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
                {
                    variablesChange();
                }
                updateText(enableDisable?.State ?? true);

                updateEvents();
            }
            catch (Exception e)
            {
                onException?.Invoke($"ERROR: {device.Name} update", e);
            }
        }

        /// <summary>
        /// Pushes every device value into the controls. Both update and updateUIInitialize call it
        /// inside a batched update.
        /// </summary>
        private void variablesChange()
        {
            onConsole?.Invoke($"VARIABLES: Version: {cVersion}, Name: {device.Name}, Mode: {device.mode}, Target: {device.targetTemp.value}, Presets: {device.presets.Count}");

            ((SOLNOTECProperty<bool>)owner.Properties[cPropertyLicensed]).Value = device.isAvailable;
            
            // Shown to one decimal, so 100 °F on a Celsius display shows as 37.8 °C.
            double current = Math.Round(convertTemperature(device.currentTemp), 1);

            double target = Math.Round(convertTemperature(device.targetTemp.value), 1);

            // While running, shows current and target, for example "37.8°C > 40°C". Otherwise only
            // the target is shown.
            string temperatureText = device.isRunning ? $"{current}{temperatureUnits()} > {target}{temperatureUnits()}" : $"{target}{temperatureUnits()}";
            
            // Shown only with a timer, while running, and with time left. With integer values, 125
            // becomes "2:05".
            string time = device.hasTimer && device.isRunning && device.timeRemaining > 0 ? $"{device.timeRemaining / 60}:{device.timeRemaining % 60:00}" : String.Empty;
            
            display.setText(modeText(), temperatureText, device.activeName, time);

            // Rounds current, then clamps it into the gauge range, so 8 °C with a minimum of 10
            // shows as 10.
            gauge.setValue(Math.Max(minimum, Math.Min(maximum, (long)Math.Round(current))));

            gauge.setLines($"{current}{temperatureUnits()}", $"{target}{temperatureUnits()}", modeText());

            slider.setValue((long)Math.Round(target));

            for (int i = 0; i < QuickButtons.Count; i++)
            {
                // Buttons beyond the device's preset list keep their existing text and are passed
                // as unassigned. Assigned ones take the device's preset name. Availability is
                // passed for every preset.
                bool assigned = i < device.presets.Count;
                string text = assigned ? device.presets[i] : QuickButtons[i].Value.text;
                QuickButtons[i].updateUI(text, String.Empty, assigned, device.isAvailable);
            }

            // On and off are always passed as assigned, and are tied only to device availability.
            on.updateUI(on.Value.text, on.Value.icon, true, device.isAvailable);
            off.updateUI(off.Value.text, off.Value.icon, true, device.isAvailable);
        }

        /// <summary>
        /// Initializes every control and fills in current values within one batch. It then marks
        /// the owner initialized so updateUI does not repeat this.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke($"UISETUP: {device.Name}, UI Title: {settings.uiTitle}");

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)owner.Properties[cPropertyUITitle]).Value = settings.uiTitle;

                enableDisable?.initializeUI();
                pinCode?.initializeUI();

                gauge.initializeUI();
                display.initializeUI();
                slider.initializeUI();
                foreach (CPLLCSDKExtensionUIButton b in allButtons()) b.initializeUI();

                variablesChange();
            }
            updateText(enableDisable?.State ?? true);
            owner.isInitialized = true;
        }

        public void updateUI()
        {
            try
            {
                onConsole?.Invoke($"UI: Version: {cVersion}, Name: {device.Name}, Error: {owner.Base._hasError}, Initializing: {owner.initializing}, Licensed: {owner.isLicensed}, Enabled: {owner.isEnabled}");

                // Uses the same guard as update. A blocked call leaves isInitialized unchanged, so
                // initialization runs on the first unblocked call.
                if (owner.Base._hasError || owner.initializing || !owner.isLicensed) return;

                if (!owner.isInitialized)
                {
                    updateUIInitialize();
                }

                using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
                {
                    pinCode?.updateUI(true, true);
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"ERROR: {device.Name} updateUI", e);
            }
        }

        private void enableDisableValueChanged(bool enabled)
        {
            onConsole?.Invoke($"UIENABLE: Version: {cVersion}, Name: {device.Name}, Enable: {enabled}");
            enableDisableUI(enabled);
        }

        /// <summary>
        /// Both lock and unlock refresh settings.hasPin from the extension, so the next page build
        /// includes or omits the PIN state in the header.
        /// </summary>
        private void PinLocked()
        {
            onConsole?.Invoke($"UIPINLOCK: {device.Name}");
            settings.hasPin = pinCode.hasPinCode;
        }

        private void PinUnlocked()
        {
            onConsole?.Invoke($"UIPINUNLOCK: {device.Name}");
            settings.hasPin = pinCode.hasPinCode;
        }

        private void onAction()
        {
            device.setOn(0);
        }

        private void offAction()
        {
            device.setOff();
        }

        /// <summary>
        /// Any slider move extends the PIN timer. The value reaches the device only when
        /// settings.isDevice is set. It is converted to the device unit and rounded to a whole
        /// number, so 100 °F sent to a Celsius device becomes 37.78 and then 38.
        /// </summary>
        private void sliderValueChanged(long value)
        {
            onConsole?.Invoke($"CHANGE: Version: {cVersion}, Name: {device.Name}, Temperature: {value}, Device: {settings.isDevice}");

            pinCode?.timerExtend();
            
            if (!settings.isDevice) return;

            device.setTargetTemp(Math.Round(convertTemperatureToDevice(value)));
        }
    }
}
