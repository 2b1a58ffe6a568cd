/*
 * Exposes a SOLNOTECCameraDevice through an ICPLLCOwner's entity model. Link creates properties
 * and actions for each capability flag the device reports, raises the definition-changed event,
 * fills the values through Update and starts polling. Action handlers check isAllowed. They write
 * the requested value into the device's local state and then call the matching device setter, and
 * most of them run Update again so the properties follow at once. Update runs from Link, from
 * update() on each poll and after most commands, and copies device state into properties inside
 * one batched change. Stream properties are rebuilt only when the joined stream signatures change.
 * Press-and-hold moves share one repeat timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.Support;

namespace SOLNOTEC.SDK.Device {
    /// <summary>
    /// Presents a SOLNOTECCameraDevice to the owner as entity properties and actions. Only
    /// capabilities whose device flags are set are created. Every command is gated on isAllowed,
    /// and Update copies the device state back into the properties.
    /// </summary>
    public class CPLLCSDKDeviceCamera : ICPLLCDevice {
        /// <summary>
        /// Property key read by isAllowed. licenseStateChanged writes it, and Update also writes it
        /// from device.isAvailable, so it gates commands on both the license and the device being
        /// reachable.
        /// </summary>
        private const string LICENSE_AVAILABLE = "LicenseAvailable";
        /// <summary>
        /// Created in Link with Value true. Update does not write it.
        /// </summary>
        private const string IS_AVAILABLE = "IsAvailable";
        /// <summary>
        /// The three AV keys exist as properties only when the device had at least one stream at
        /// Link, because createStreams returns before creating them otherwise.
        /// </summary>
        private const string SOLNOTEC_AV_NODES = "AvNodes";
        private const string SOLNOTEC_AV_CONNECTORS = "AvConnectors";
        private const string SOLNOTEC_AV_STREAM_ENCODERS = "AvStreamEncoders";

        /// <summary>
        /// Source of the capability flags read in Link and of the state copied by Update. Command
        /// handlers write its local fields (pan.value, zoom.value, power and so on) before calling
        /// its setters, so the next Update shows the requested value.
        /// </summary>
        internal SOLNOTECCameraDevice device { get; set; }
        internal ICPLLCOwner owner { get; set; }
        /// <summary>
        /// Holds at most one repeating move. Each Start disposes the previous timer before creating
        /// another, and Stop and Dispose release it.
        /// </summary>
        private SOLNOTECTimer timerRepeat;
        /// <summary>
        /// Last joined stream signature string. It starts null, so the first updateStreams call
        /// with streams always builds the dictionaries.
        /// </summary>
        private string streamHash;

        /// <summary>
        /// Logging is returned only while the owner reports isTesting. With no owner the fallback
        /// is true, so a set handler still logs.
        /// </summary>
        public Action<string> onConsole {
            get { return (owner?.isTesting ?? true) ? _onConsole : null; }
            set { _onConsole = value; }
        }
        private Action<string> _onConsole;
        /// <summary>
        /// Receives a context string and the exception from each try/catch below. When it is null,
        /// caught exceptions are dropped without any output.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// The owner is dereferenced here through owner.Settings, so a null owner throws during
        /// construction. The UI flag is cleared only when settings exist.
        /// </summary>
        public CPLLCSDKDeviceCamera(ICPLLCOwner owner, SOLNOTECCameraDevice device) {
            this.owner = owner;
            this.device = device;

            if (owner.Settings != null) {
                owner.Settings.hasUi = false;
            }
        }

        /// <summary>
        /// The order matters. All properties and actions are created first, then
        /// RaiseDefinitionChangedEvent publishes the finished definition, then Update fills values,
        /// and only then does polling start. If a create step throws, the later steps and polling
        /// are skipped and the error goes to onException.
        /// </summary>
        public void Link() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera exposure: {device.streams.Count} streams, hasPanTilt={device.hasPanTilt}, hasZoom={device.hasZoom}, hasZoomLevel={device.hasZoomLevel}, hasFocus={device.hasFocus}, hasFocusLevel={device.hasFocusLevel}, hasBrightness={device.hasBrightness}, presets={device.presets}");

            try {
                // No Value is set here. isAllowed reads this property, so commands depend on
                // licenseStateChanged or Update writing it.
                owner.Properties[LICENSE_AVAILABLE] = new SOLNOTECProperty<bool>(owner, LICENSE_AVAILABLE, null, null, null, null, false, true) { };
                owner.Properties[IS_AVAILABLE] = new SOLNOTECProperty<bool>(owner, IS_AVAILABLE, null, null, null, null, false, true) { Value = true };

                // Returns at once when the device lists no streams, and updateStreams then skips
                // its work too.
                createStreams();

                // One create call covers both cases: step-only pan/tilt buttons and absolute
                // orientation. createOrientation checks each flag again to decide which parts to
                // build.
                if (device.hasPanTilt || device.hasOrientation) {
                    createOrientation();
                }
                if (device.hasZoom || device.hasZoomLevel) {
                    createZoom();
                }
                if (device.hasFocus || device.hasFocusLevel || device.hasAutoFocus) {
                    createFocus();
                }
                if (device.hasBrightness || device.hasAutoBrightness) {
                    createBrightness();
                }
                if (device.hasPrivacy) {
                    createPrivacy();
                }
                if (device.hasPower) {
                    createPower();
                }
                // presets is a count. Preset numbers 1 through presets are accepted later by
                // validatePresetStart.
                if (device.presets > 0) {
                    createPreset();
                }

                // Raised only after every capability has added its properties and actions, so the
                // entity sees the complete definition in one event.
                owner.Entity.RaiseDefinitionChangedEvent();
                Update();

                owner.startPolling();

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.Link", e);
            }

        }

        /// <summary>
        /// Sets the flag isAllowed reads. The cast requires Link to have created the property
        /// first.
        /// </summary>
        public void licenseStateChanged(bool state) {
            ((SOLNOTECProperty<bool>) owner.Properties[LICENSE_AVAILABLE]).Value = state;
        }

        public void RetrieveAttributes() {
            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: handleDeviceRetrieveAttributes");
        }

        /// <summary>
        /// Stops polling and disposes any running repeat timer, so no further timed setMove calls
        /// are issued.
        /// </summary>
        public void Dispose() {
            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: handleDeviceDispose");
            owner.stopPolling();
            timerRepeat?.Dispose();
        }


        /// <summary>
        /// Devices without polling add nothing. Otherwise the step and the polling entry are
        /// registered between beginExtension and endExtension, and func is handed to endExtension.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func) {

            try {

                if (!device.hasPolling) { return; }

                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.establishAttributes: testing={owner.isTesting}, is={device.Model}, ip={device.ID}, owner={owner}");

                // beginExtension must come before the Configuration calls and endExtension after
                // them. The whole sequence is inside the try, so a failure is reported rather than
                // thrown.
                owner.beginExtension();

                owner.Configuration.addStep("cpllcsdkdevicecamera:establish");
                owner.Configuration.addPolling(device);

                owner.endExtension(func);

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: handleEstablishAttributes", e);
            }

        }
        /// <summary>
        /// Starts polling again on initialization. Link also calls startPolling, so both paths
        /// leave polling running.
        /// </summary>
        public void handleInitialization() {

            try {
                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.handleInitialization");
                owner.startPolling();

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.handleInitialization", e);
            }

        }

        /// <summary>
        /// Both conditions must hold: the owner is licensed and the LICENSE_AVAILABLE property is
        /// true. The cast means Link must have run before any command evaluates this.
        /// </summary>
        private bool isAllowed => owner.isLicensed && ((SOLNOTECProperty<bool>) owner.Properties[LICENSE_AVAILABLE]).Value;

        /// <summary>
        /// Maps an absolute value into 0 to 1 and clamps it. With range 0 to 200, value 50 gives
        /// 0.25 and value 250 gives 1. A zero or negative span gives 0.
        /// </summary>
        private static double toRelative(SOLNOTECRange range, double value) {
            var span = range.max - range.min;
            if (span <= 0) { return 0; }
            return Math.Max(0, Math.Min(1, (value - range.min) / span));
        }
        /// <summary>
        /// Inverse of toRelative. The input is clamped to 0 to 1 first, so with range 0 to 200,
        /// 0.25 gives 50 and 1.5 gives 200.
        /// </summary>
        private static double fromRelative(SOLNOTECRange range, double value) {
            return range.min + Math.Max(0, Math.Min(1, value)) * (range.max - range.min);
        }
        /// <summary>
        /// Expresses the device step as a fraction of the span, capped at 1. With range 0 to 200
        /// and step 5 this gives 0.025. With no span or no step it falls back to 0.01.
        /// </summary>
        private static DriverEntityValueRelativeRange stepRange(SOLNOTECRange range) {
            var span = range.max - range.min;
            return new DriverEntityValueRelativeRange(
                span > 0 && range.step > 0 ? Math.Min(1, range.step / span) : 0.01
            );
        }
        /// <summary>
        /// Names that were never created are skipped silently. The cast requires T to match the
        /// property's declared type, for example DevicePowerState for Power.
        /// </summary>
        private void writeProperty<T>(string name, T value) {
            if (owner.Properties.ContainsKey(name)) {
                ((SOLNOTECProperty<T>) owner.Properties[name]).Value = value;
            }
        }

        /// <summary>
        /// Start sends one setStep when the device steps. Otherwise it sends setMove and repeats it
        /// every 250 ms. Stop cancels the repeat and sends setMove with the given speeds. Pulse
        /// sends setMoveStop, and any other command does nothing.
        /// </summary>
        private void createMove(SOLNOTECCameraMove move, string command, double panSpeed, double tiltSpeed) {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: createMove: move={move}, command={command}, panSpeed={panSpeed}, tiltSpeed={tiltSpeed}");

            // Checked before any timer is touched, so a denied Stop leaves a running repeat in
            // place.
            if (!isAllowed) { return; }

            if (command == "Stop") {
                timerRepeat?.Dispose();
                device.setMove(move, panSpeed, tiltSpeed);
                return;
            }

            if (command == "Start") {
                timerRepeat?.Dispose();
                if (device.hasStep) {
                    device.setStep(move, panSpeed, tiltSpeed);
                    return;
                }
                device.setMove(move, panSpeed, tiltSpeed);
                timerRepeat = new SOLNOTECTimer(
                        () => { device.setMove(move, panSpeed, tiltSpeed); },
                        250,
                        false,
                        true);
                return;
            }
            if (command == "Pulse") {
                device.setMoveStop(move);
            }

        }
        /// <summary>
        /// Builds an action with a CommandFunction parameter. With pair set, it adds optional pan
        /// and tilt speed parameters bounded by PanStep and TiltStep. With a stepProperty, it adds
        /// one speed parameter. With neither, it adds no speed. Assigning owner.Actions[name]
        /// replaces any earlier action with that name.
        /// </summary>
        private void createUI(string name, SOLNOTECCameraMove move, string stepProperty, bool pair) {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: createUI: {name}");

            owner.Actions[name] = new SOLNOTECAction(owner, name);
            owner.Actions[name].AddEnumParameter<CommandFunction>("command", "CommandFunction");

            if (pair) {
                owner.Actions[name].AddParameter<double>("speed_pan", null, "PanStep", null, true, true, null, null);
                owner.Actions[name].AddParameter<double>("speed_tilt", null, "TiltStep", null, true, true, null, null);
            } else if (stepProperty != null) {
                owner.Actions[name].AddParameter<double>("speed", null, stepProperty, null, true, true, null, null);
            }

            // Create runs after all parameters are added, and the handler is attached after that.
            owner.Actions[name].Create();

            // The handler closes over v, so the 250 ms repeat resends the speeds of the Start
            // call. A single-axis speed is sent on both axes, and a missing speed as 0. Any command
            // other than Start or Stop sends setMoveStop. Nothing is sent unless isAllowed.
            owner.Actions[name].onExecuted += (a, v) => {

                if (!isAllowed) { return; }

                var command = SOLNOTECAction.getString(v, "command");
                var speed = SOLNOTECAction.getDoubleNull(v, "speed");

                switch (command) {
                    case "Start":
                        // The old timer is disposed before a new one is assigned, so repeated
                        // Start presses never leave two repeats running.
                        timerRepeat?.Dispose();
                        // Stepping devices get one setStep and no timer, so a later Stop only has
                        // nothing to cancel.
                        if (device.hasStep) {
                            device.setStep(move, SOLNOTECAction.getDoubleNull(v, "speed_pan") ?? speed ?? 0, SOLNOTECAction.getDoubleNull(v, "speed_tilt") ?? speed ?? 0);
                            break;
                        }
                        device.setMove(move, SOLNOTECAction.getDoubleNull(v, "speed_pan") ?? speed ?? 0, SOLNOTECAction.getDoubleNull(v, "speed_tilt") ?? speed ?? 0);
                        timerRepeat = new SOLNOTECTimer(
                            () => {
                                device.setMove(move, SOLNOTECAction.getDoubleNull(v, "speed_pan") ?? speed ?? 0, SOLNOTECAction.getDoubleNull(v, "speed_tilt") ?? speed ?? 0);
                            },
                            250, true, true);
                        break;
                    case "Stop":
                        // The repeat is cancelled before the final setMove is sent.
                        timerRepeat?.Dispose();
                        device.setMove(move, SOLNOTECAction.getDoubleNull(v, "speed_pan") ?? speed ?? 0, SOLNOTECAction.getDoubleNull(v, "speed_tilt") ?? speed ?? 0);
                        break;
                    default:
                        device.setMoveStop(move);
                        break;
                }
            };
        }
        private void createUIFlat(string name, Action action) {
            // The action is parameterless. The given methods do not check isAllowed themselves, so
            // the handler calls them only when isAllowed.
            SOLNOTECAction.UI(owner, name).onExecuted += (a, v) => {
                if (isAllowed) { action(); }
            };
        }
        /// <summary>
        /// Registers the type definitions for the three media types before creating properties that
        /// hold dictionaries of them. The values stay unset here and are filled by updateStreams.
        /// </summary>
        private void createStreams() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createStreams: streams={device.streams.Count}");

            if (device.streams.Count == 0) { return; }

            SOLNOTECTypeDefinition.FromType(owner, typeof(MediaDeviceNode), null);
            SOLNOTECTypeDefinition.FromType(owner, typeof(MediaDeviceConnector), null);
            SOLNOTECTypeDefinition.FromType(owner, typeof(MediaStreamEncoder), null);

            owner.Properties[SOLNOTEC_AV_NODES] = new SOLNOTECProperty<IDictionary<string, MediaDeviceNode>>(
                owner, SOLNOTEC_AV_NODES, null, null, null, null, false, true, false, "MediaDeviceNode", null
            ) { };
            owner.Properties[SOLNOTEC_AV_CONNECTORS] = new SOLNOTECProperty<IDictionary<string, MediaDeviceConnector>>(
                owner, SOLNOTEC_AV_CONNECTORS, null, null, null, null, false, true, false, "MediaDeviceConnector", null
            ) { };
            owner.Properties[SOLNOTEC_AV_STREAM_ENCODERS] = new SOLNOTECProperty<IDictionary<string, MediaStreamEncoder>>(
                owner, SOLNOTEC_AV_STREAM_ENCODERS, null, null, null, null, false, true, false, "MediaStreamEncoder", null
            ) { };

        }
        /// <summary>
        /// Parses a member name of MediaStreamEncoding in any letter case. Null, empty or unmatched
        /// text yields null, which leaves that encoding unset on the encoder.
        /// </summary>
        private static MediaStreamEncoding? mediaEncodings(string encoding) {

            if (String.IsNullOrEmpty(encoding)) { return null; }

            return Enum.TryParse(encoding, ignoreCase: true, out MediaStreamEncoding returned) ? returned : null;

        }
        /// <summary>
        /// Skips the rebuild while the concatenated signatures are unchanged. For example, streams
        /// signed "a" and "b" give "ab" on every poll until one of them changes. After a change,
        /// all three dictionaries are rebuilt and replaced as a whole.
        /// </summary>
        private void updateStreams() {

            if (device.streams.Count == 0) { return; }

            var cameraStreamHash = String.Join("", device.streams.Select(x => x.signature));
            if (cameraStreamHash == streamHash) { return; }
            streamHash = cameraStreamHash;

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.updateStreams: {streamHash}");

            // The node advertises Audio when at least one stream carries audio. Otherwise it
            // advertises Video only.
            var attributes = (device.streams.Any(s => s.hasAudio)) ?
                    new List<MediaDeviceContentAttribute> { MediaDeviceContentAttribute.Video, MediaDeviceContentAttribute.Audio } :
                    new List<MediaDeviceContentAttribute> { MediaDeviceContentAttribute.Video };

            // Connectors refer to the node by the key "solnotec-av-node". The key here and the
            // connector's node argument must stay identical.
            var nodes = new Dictionary<string, MediaDeviceNode>() {
                { "solnotec-av-node", new MediaDeviceNode(device.Name, attributes) }
            };
            var connectors = new Dictionary<string, MediaDeviceConnector>();
            var encoders = new Dictionary<string, MediaStreamEncoder>();

            foreach (var stream in device.streams) {

                // Resolution is sent only when both dimensions are positive. Otherwise the encoder
                // gets null.
                MediaStreamVideoData resolution = null;
                if(stream.width > 0 && stream.height > 0) {
                    resolution = new MediaStreamVideoData(stream.width, stream.height, stream.frameRate);
                }

                // Connectors and encoders share stream.id as their key. If two streams have the
                // same id, the later one overwrites the earlier in both dictionaries.
                connectors[stream.id] = new MediaDeviceConnector(
                    stream.name,
                    "solnotec-av-node",
                    null,
                    null,
                    null,
                    MediaDeviceConnectorType.Stream,
                    null,
                    new List<string> { stream.protocol }
                );

                // Audio status needs the stream to be active and to carry audio. Bit-rate status
                // is reported only when the bitrate is above zero.
                encoders[stream.id] = new MediaStreamEncoder(
                    audioStatus: stream.isActive && stream.hasAudio,
                    videoStatus: stream.isActive,
                    primaryUrl: stream.url,
                    bitRate: stream.bitrate,
                    hasBitRateStatus: stream.bitrate > 0,
                    audioEncoding: mediaEncodings(stream.audioEncoding),
                    videoEncoding: mediaEncodings(stream.videoEncoding),
                    resolution: resolution
                );
            }

            ((SOLNOTECProperty<IDictionary<string, MediaDeviceNode>>) owner.Properties[SOLNOTEC_AV_NODES]).Value = nodes;
            ((SOLNOTECProperty<IDictionary<string, MediaDeviceConnector>>) owner.Properties[SOLNOTEC_AV_CONNECTORS]).Value = connectors;
            ((SOLNOTECProperty<IDictionary<string, MediaStreamEncoder>>) owner.Properties[SOLNOTEC_AV_STREAM_ENCODERS]).Value = encoders;
        }
        /// <summary>
        /// PanStep and TiltStep are fixed 0.01 relative ranges that bound the speed parameters. The
        /// four directional actions need hasPanTilt, and the diagonal actions need hasDiagonal as
        /// well. The absolute Orientation action and its limit properties exist only with
        /// hasOrientation.
        /// </summary>
        private void createOrientation() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createOrientation: hasDiagonal={device.hasDiagonal}, hasOrientation={device.hasOrientation}");

            owner.Properties["PanStep"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(
                owner, "PanStep", null, null, null, null, false, true
            ) { Value = new DriverEntityValueRelativeRange(0.01) };
            owner.Properties["TiltStep"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(
                owner, "TiltStep", null, null, null, null, false, true
            ) { Value = new DriverEntityValueRelativeRange(0.01) };

            if (device.hasPanTilt) {
                createUI("PanLeft", SOLNOTECCameraMove.left, "PanStep", false);
                createUI("PanRight", SOLNOTECCameraMove.right, "PanStep", false);
                createUI("TiltUp", SOLNOTECCameraMove.up, "TiltStep", false);
                createUI("TiltDown", SOLNOTECCameraMove.down, "TiltStep", false);
            }

            if (device.hasPanTilt && device.hasDiagonal) {
                // Diagonals pass pair true, so each action takes separate pan and tilt speeds.
                createUI("PanTiltUpLeft", SOLNOTECCameraMove.upLeft, null, true);
                createUI("PanTiltUpRight", SOLNOTECCameraMove.upRight, null, true);
                createUI("PanTiltDownLeft", SOLNOTECCameraMove.downLeft, null, true);
                createUI("PanTiltDownRight", SOLNOTECCameraMove.downRight, null, true);
            }

            if (!device.hasOrientation) { return; }

            // These six properties are written by Update from device.pan and device.tilt. They
            // have no range of their own.
            owner.Properties["Pan"] = new SOLNOTECProperty<double>(owner, "Pan", null, null, "Orientation", null, false, true) { };
            owner.Properties["Tilt"] = new SOLNOTECProperty<double>(owner, "Tilt", null, null, "Orientation", null, false, true) { };
            owner.Properties["PanMin"] = new SOLNOTECProperty<double>(owner, "PanMin", null, null, "Orientation", null, false, true) { };
            owner.Properties["PanMax"] = new SOLNOTECProperty<double>(owner, "PanMax", null, null, "Orientation", null, false, true) { };
            owner.Properties["TiltMax"] = new SOLNOTECProperty<double>(owner, "TiltMax", null, null, "Orientation", null, false, true) { };
            owner.Properties["TiltMin"] = new SOLNOTECProperty<double>(owner, "TiltMin", null, null, "Orientation", null, false, true) { };

            // The pan and tilt parameters are optional, so a call may move one axis only. Both
            // speeds are optional and bounded by the step properties.
            owner.Actions["Orientation"] = new SOLNOTECAction(owner, "Orientation");

            owner.Actions["Orientation"].AddParameter<double>(
                "pan", null, null, null, true, true, "Orientation", null
            );
            owner.Actions["Orientation"].AddParameter<double>(
                "speed_pan", null, "PanStep", null, true, true, null, null
            );
            owner.Actions["Orientation"].AddParameter<double>(
                "tilt", null, null, null, true, true, "Orientation", null
            );
            owner.Actions["Orientation"].AddParameter<double>(
                "speed_tilt", null, "TiltStep", null, true, true, null, null
            );
            owner.Actions["Orientation"].Create();
            // Attached after Create, as with every other action in this class.
            owner.Actions["Orientation"].onExecuted += executeOrientation;
        }
        /// <summary>
        /// ZoomStep bounds the speed parameters. ZoomIn and ZoomOut are continuous moves. The
        /// absolute Zoom action and its properties are built only with hasZoomLevel.
        /// </summary>
        private void createZoom() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createZoom: hasZoom={device.hasZoom}, hasZoomLevel={device.hasZoomLevel}, zoom={device.zoom}");

            owner.Properties["ZoomStep"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(owner, "ZoomStep", null, null, null, null, false, true) { Value = new DriverEntityValueRelativeRange(0.01) };

            if (device.hasZoom) {
                createUI("ZoomIn", SOLNOTECCameraMove.zoomIn, "ZoomStep", false);
                createUI("ZoomOut", SOLNOTECCameraMove.zoomOut, "ZoomStep", false);
            }

            if (!device.hasZoomLevel) { return; }

            // The min, max and step are copied from device.zoom once, here. Update writes only
            // Zoom, not ZoomRange.
            owner.Properties["ZoomRange"] = new SOLNOTECProperty<DriverEntityValueRange>(
                owner, "ZoomRange", null, null, null, null, false, true
            ) { Value = new DriverEntityValueRange(device.zoom.min, device.zoom.max, device.zoom.step) };
            owner.Properties["Zoom"] = new SOLNOTECProperty<double>(owner, "Zoom", "ZoomRange", null, null, null, false, true) { };

            owner.Actions["Zoom"] = new SOLNOTECAction(owner, "Zoom");

            // value is required and bounded by ZoomRange. speed is optional.
            owner.Actions["Zoom"].AddParameter<double>(
                "value", "ZoomRange", null, null, false, false, null, null
            );
            owner.Actions["Zoom"].AddParameter<double>(
                "speed", null, "ZoomStep", null, true, true, null, null
            );
            owner.Actions["Zoom"].Create();
            owner.Actions["Zoom"].onExecuted += executeZoom;
        }
        /// <summary>
        /// FocusCloser and FocusFarther are created without a speed parameter. The auto-focus and
        /// absolute focus parts each depend on their own flag.
        /// </summary>
        private void createFocus() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createFocus: hasFocus={device.hasFocus}, hasFocusLevel={device.hasFocusLevel}, hasAutoFocus={device.hasAutoFocus}");

            if (device.hasFocus) {
                createUI("FocusCloser", SOLNOTECCameraMove.focusCloser, null, false);
                createUI("FocusFarther", SOLNOTECCameraMove.focusFarther, null, false);
            }

            if (device.hasAutoFocus) {

                owner.Properties["AutoFocus"] = new SOLNOTECProperty<bool>(
                    owner, "AutoFocus", null, null, null, null, false, true
                ) { };

                createUIFlat("AutoFocusTrigger", executeFocusTrigger);
                createUIFlat("AutoFocusOn", executeFocusOn);
                createUIFlat("AutoFocusOff", executeFocusOff);
            }

            if (!device.hasFocusLevel) { return; }

            // The Focus property holds the step as a relative fraction. The FocusRelative property
            // holds the 0 to 1 level that Update computes with toRelative.
            owner.Properties["Focus"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(
                owner, "Focus", null, null, null, null, false, true
            ) { Value = stepRange(device.focus) };
            owner.Properties["FocusRelative"] = new SOLNOTECProperty<double>(
                owner, "FocusRelative", null, null, null, null, false, true, false, null, "Focus"
            ) { };

            owner.Actions["FocusRelative"] = new SOLNOTECAction(owner, "FocusRelative");
            owner.Actions["FocusRelative"].AddParameter<double>(
                "value", null, "Focus", null, false, false, null, null
            );
            owner.Actions["FocusRelative"].Create();
            owner.Actions["FocusRelative"].onExecuted += executeFocus;

        }
        /// <summary>
        /// The naming is the reverse of Focus. BrightnessRelative holds the step fraction, while
        /// Brightness holds the 0 to 1 level that Update writes.
        /// </summary>
        private void createBrightness() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createBrightness: hasBrightness={device.hasBrightness}, hasAutoBrightness={device.hasAutoBrightness}");

            if (device.hasAutoBrightness) {

                owner.Properties["AutoBrightness"] = new SOLNOTECProperty<bool>(
                    owner, "AutoBrightness", null, null, null, null, false, true
                ) { };

                createUIFlat("AutoBrightnessOn", executeBrightnessOn);
                createUIFlat("AutoBrightnessOff", executeBrightnessOff);

            }

            if (!device.hasBrightness) { return; }

            // Brightness up and down are continuous moves with no speed parameter, and they exist
            // only with hasBrightness.
            createUI("BrightnessUp", SOLNOTECCameraMove.brightnessUp, null, false);
            createUI("BrightnessDown", SOLNOTECCameraMove.brightnessDown, null, false);

            owner.Properties["BrightnessRelative"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(
                owner, "BrightnessRelative", null, null, null, null, false, true
            ) { Value = stepRange(device.brightness) };
            owner.Properties["Brightness"] = new SOLNOTECProperty<double>(
                owner, "Brightness", null, null, null, null, false, true, false, null, "BrightnessRelative"
            ) { };

            owner.Actions["Brightness"] = new SOLNOTECAction(owner, "Brightness");
            owner.Actions["Brightness"].AddParameter<double>(
                "value", null, "BrightnessRelative", null, false, false, null, null
            );
            owner.Actions["Brightness"].Create();
            owner.Actions["Brightness"].onExecuted += executeBrightness;
        }
        private void createPrivacy() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createPrivacy");

            owner.Properties["Privacy"] = new SOLNOTECProperty<bool>(owner, "Privacy", null, null, null, null, false, true) { };
            createUIFlat("PrivacyOn", executePrivacyOn);
            createUIFlat("PrivacyOff", executePrivacyOff);
        }
        /// <summary>
        /// Maps the three named states directly. on, and any other value, becomes On.
        /// </summary>
        private static DevicePowerState powerState(SOLNOTECPowerState power) {
            return power switch {
                SOLNOTECPowerState.off => DevicePowerState.Off,
                SOLNOTECPowerState.poweringOn => DevicePowerState.PoweringOn,
                SOLNOTECPowerState.poweringOff => DevicePowerState.PoweringOff,
                _ => DevicePowerState.On
            };
        }
        private void createPower() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createPower");

            owner.Properties["Power"] = new SOLNOTECProperty<DevicePowerState>(
                owner, "Power", null, null, null, null, false, true
            ) { };

            createUIFlat("PowerOn", executePowerOn);
            createUIFlat("PowerOff", executePowerOff);
            createUIFlat("PowerToggle", executePowerToggle);

        }
        /// <summary>
        /// device.power is set to the final on or off state before the device call. The next Update
        /// therefore shows On or Off without a powering-on or powering-off phase, until the device
        /// state says otherwise.
        /// </summary>
        private void setPower(bool state) {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.setPower - state={state}, power={device.power}");

            device.power = state ? SOLNOTECPowerState.on : SOLNOTECPowerState.off;
            device.setPower(state);
        }
        /// <summary>
        /// Preset is published as the range 1 to presets in steps of 1. Recall and save take the
        /// preset number as a string, and save exists only with hasPresetSave.
        /// </summary>
        private void createPreset() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.createPreset - presets={device.presets}, hasPresetSave={device.hasPresetSave}");

            owner.Properties["Preset"] = new SOLNOTECProperty<DriverEntityValueRange>(
                owner, "Preset", null, null, null, null, false, true
            ) { Value = new DriverEntityValueRange(1, device.presets, 1) };

            owner.Actions["PresetRecall"] = new SOLNOTECAction(owner, "PresetRecall");
            owner.Actions["PresetRecall"].AddParameter<string>(
                "presetString", null, null, null, false, false, null, null
            );
            owner.Actions["PresetRecall"].Create();
            owner.Actions["PresetRecall"].onExecuted += executePresetRecall;

            if (!device.hasPresetSave) { return; }

            owner.Actions["PresetSaveAs"] = new SOLNOTECAction(owner, "PresetSaveAs");
            owner.Actions["PresetSaveAs"].AddParameter<string>(
                "presetString", null, null, null, false, false, null, null
            );
            owner.Actions["PresetSaveAs"].AddParameter<string>(
                "presetDescription", null, null, null, true, true, null, null
            );
            owner.Actions["PresetSaveAs"].AddReturn<SceneControllerSceneSaveResult>();
            owner.Actions["PresetSaveAs"].Create();
            // Uses onExecute so it can return a result. With presets = 6: "3" saves and returns
            // "Preset 3". "0", "7" or "x" returns Invalid with "1-6". When not allowed, the result
            // is Denied, and that check comes before the range check.
            owner.Actions["PresetSaveAs"].onExecute = (a, v) => {
                var presetString = SOLNOTECAction.getString(v, "presetString");
                var preset = validatePresetStart(presetString);
                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.PresetSaveAs - presetString={presetString}, preset={preset}, isAllowed={isAllowed}");
                if (!isAllowed) { return new SceneControllerSceneSaveResult(presetString, SceneControllerSaveError.Denied, $"not licensed");};
                if (preset == 0) { return new SceneControllerSceneSaveResult(presetString, SceneControllerSaveError.Invalid, $"1-{device.presets}");}
                device.setPresetSave(preset);
                return new SceneControllerSceneSaveResult("Preset " + preset, null, null);
            };
        }
        /// <summary>
        /// Returns 0 for any invalid input, and callers treat 0 as rejection. With presets = 6, "3"
        /// gives 3, while "-1", "9" and "abc" give 0.
        /// </summary>
        int validatePresetStart(string presetString) {
            return int.TryParse(presetString, out int preset) && preset > 0 && preset <= device.presets ? preset : 0;
        }
        /// <summary>
        /// Polling entry point. It logs and then runs the same Update used after commands.
        /// </summary>
        public void update() {
            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.handlePolling");
            Update();
        }

        /// <summary>
        /// An unlicensed owner returns before touching any property. Inside the batch, an
        /// unreachable device sets LICENSE_AVAILABLE false and returns early, leaving the other
        /// properties at their last values.
        /// </summary>
        public void Update() {

            onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.updateState: licensed={owner.isLicensed}, available={device.isAvailable}, pan={device.pan.value}, pitch={device.tilt.value}, zoom={device.zoom.value}, power={device.power}");

            if (!owner.isLicensed) { return; }

            try {

                // All writes below are grouped into one batched update. The using disposes the
                // batch on the early return as well, so the availability change is still
                // published.
                using (owner.Entity.PropertyChangeTracker.StartBatchedUpdate()) {

                    ((SOLNOTECProperty<bool>) owner.Properties[LICENSE_AVAILABLE]).Value = device.isAvailable;

                    if (!device.isAvailable) { return; }

                    // dynamically update streams
                    updateStreams();

                    if (device.hasOrientation) {
                        writeProperty("Pan", device.pan.value);
                        writeProperty("Tilt", device.tilt.value);
                        writeProperty("PanMin", device.pan.min);
                        writeProperty("PanMax", device.pan.max);
                        writeProperty("TiltMax", device.tilt.max);
                        writeProperty("TiltMin", device.tilt.min);
                    }
                    if (device.hasZoomLevel) {
                        writeProperty("Zoom", device.zoom.value);
                    }
                    if (device.hasFocusLevel) {
                        // Focus and brightness are published as 0 to 1 fractions of their device
                        // range. For example, focus 400 on a range of 0 to 1000 becomes 0.4.
                        writeProperty("FocusRelative", toRelative(device.focus, device.focus.value));
                    }
                    if (device.hasAutoFocus) {
                        writeProperty("AutoFocus", device.autoFocus);
                    }
                    if (device.hasBrightness) {
                        writeProperty("Brightness", toRelative(device.brightness, device.brightness.value));
                    }
                    if (device.hasAutoBrightness) {
                        writeProperty("AutoBrightness", device.autoBrightness);
                    }
                    if (device.hasPrivacy) {
                        writeProperty("Privacy", device.isPrivacy);
                    }
                    if (device.hasPower) {
                        // Power needs the DevicePowerState mapping because writeProperty casts to
                        // the property's declared type.
                        writeProperty("Power", powerState(device.power));
                    }

                }
            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.updateState", e);
            }

        }

        /// <summary>
        /// Speeds default to 0.5 when omitted. A missing pan or tilt stays null and is passed to
        /// setOrientation as null, so only the given axis moves. With pan limits -170 to 170, a
        /// request of 200 is sent as 170.
        /// </summary>
        private void executeOrientation(string a, IDictionary<string, DriverEntityValue> v) {
            try {

                var pan = SOLNOTECAction.getDoubleNull(v, "pan");
                var tilt = SOLNOTECAction.getDoubleNull(v, "tilt");
                var panSpeed = SOLNOTECAction.getDoubleNull(v, "speed_pan") ?? 0.5;
                var tiltSpeed = SOLNOTECAction.getDoubleNull(v, "speed_tilt") ?? 0.5;

                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeOrientation: action=Orientation, pan={SOLNOTECAction.getDoubleDisplay(pan)}, tilt={SOLNOTECAction.getDoubleDisplay(tilt)}, isAllowed={isAllowed}");

                // A call without pan and without tilt does nothing, even when speeds are given.
                if (!isAllowed || (pan == null && tilt == null)) { return; }

                // Pan and tilt are each clamped only when their range is ordered. Math.Max/Min over
                // an inverted range would otherwise force it to the minimum.
                if (pan != null && device.pan.min <= device.pan.max) {
                    pan = Math.Max(device.pan.min, Math.Min(device.pan.max, pan.Value));
                }
                if (tilt != null && device.tilt.min <= device.tilt.max) { tilt = Math.Max(device.tilt.min, Math.Min(device.tilt.max, tilt.Value)); }

                // The clamped values go into local state before the device call, so the Update
                // that follows shows them immediately.
                if (pan != null) { device.pan.value = pan.Value; }
                if (tilt != null) { device.tilt.value = tilt.Value; }
                device.setOrientation(pan, tilt, panSpeed, tiltSpeed);

                Update();

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeOrientation", e);
            }
        }
        /// <summary>
        /// value is required and clamped to the zoom limits before the isAllowed check. With limits
        /// 0 to 10, a request of 12 becomes 10. speed may be null and is passed on as null.
        /// </summary>
        private void executeZoom(string a, IDictionary<string, DriverEntityValue> v) {

            try {

                var value = Math.Max(device.zoom.min, Math.Min(device.zoom.max, SOLNOTECAction.getDouble(v, "value")));
                var speed = SOLNOTECAction.getDoubleNull(v, "speed");

                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeZoom: action=Zoom, value={value}, step={SOLNOTECAction.getDoubleDisplay(speed)}, isAllowed={isAllowed}");

                if (!isAllowed) { return; }

                device.zoom.value = value;
                device.setZoom(value, speed);

                Update();

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeZoom", e);
            }

        }
        /// <summary>
        /// These parameterless handlers run only through createUIFlat, which performs the isAllowed
        /// check for them.
        /// </summary>
        private void executeFocusTrigger() {
            device.setFocusTrigger();
        }
        /// <summary>
        /// The local flag is set first, so Update shows the new auto-focus state before the device
        /// reports it.
        /// </summary>
        private void executeFocusOn() {
            device.autoFocus = true;
            device.setAutoFocus(true);
        }
        private void executeFocusOff() {
            device.autoFocus = false;
            device.setAutoFocus(false);
        }
        /// <summary>
        /// Converts the 0 to 1 value into the device range. For example, 0.4 on focus 0 to 1000
        /// gives 400, and Update then writes 0.4 back through toRelative.
        /// </summary>
        private void executeFocus(string a, IDictionary<string, DriverEntityValue> v) {
            try {

                var value = fromRelative(device.focus, SOLNOTECAction.getDouble(v, "value"));

                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeLevel: action=FocusRelative, value={value}, isAllowed={isAllowed}");

                if (!isAllowed) { return; }

                device.focus.value = value;
                device.setFocus(value);

                Update();

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeFocus", e);
            }
        }

        /// <summary>
        /// The local flag is set before the device call, so the next Update publishes it at once.
        /// </summary>
        private void executeBrightnessOn() {
            device.autoBrightness = true;
            device.setAutoBrightness(true);
        }
        private void executeBrightnessOff() {
            device.autoBrightness = false;
            device.setAutoBrightness(false);
        }

        /// <summary>
        /// Same conversion as focus. For example, 0.5 on brightness 0 to 255 gives 127.5, which is
        /// stored locally and sent to the device.
        /// </summary>
        private void executeBrightness(string a, IDictionary<string, DriverEntityValue> v) {

            try {

                var value = fromRelative(device.brightness, SOLNOTECAction.getDouble(v, "value"));

                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeLevel: action=Brightness, value={value}, isAllowed={isAllowed}");

                if (!isAllowed) { return; }

                device.brightness.value = value;
                device.setBrightness(value);

                Update();

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executeBrightness", e);
            }
        }
        /// <summary>
        /// isPrivacy is set locally before setPrivacy, so the Privacy property follows on the next
        /// Update.
        /// </summary>
        private void executePrivacyOn() {
            device.isPrivacy = true;
            device.setPrivacy(true);
        }
        private void executePrivacyOff() {
            device.isPrivacy = false;
            device.setPrivacy(false);
        }
        private void executePowerOn() {
            setPower(true);
        }
        private void executePowerOff() {
            setPower(false);
        }
        /// <summary>
        /// off or poweringOff turns the device on. on, poweringOn and any other state turn it off.
        /// </summary>
        private void executePowerToggle() {
            setPower(device.power is SOLNOTECPowerState.off or SOLNOTECPowerState.poweringOff);
        }
        /// <summary>
        /// An invalid or out-of-range preset string yields 0 and is ignored without a result or
        /// message beyond the log. Recall does not call Update afterwards.
        /// </summary>
        private void executePresetRecall(string a, IDictionary<string, DriverEntityValue> v) {
            try {

                var preset = validatePresetStart(SOLNOTECAction.getString(v, "presetString"));

                onConsole?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executePresetRecall: action=PresetRecall, preset={preset}, isAllowed={isAllowed}");

                if (!isAllowed || preset == 0) { return; }

                device.setPresetRecall(preset);

            } catch (Exception e) {
                onException?.Invoke($"{RuntimeMetadata.Prefix} {device.Name}: Camera.executePresetRecall", e);
            }
        }

    }

}
