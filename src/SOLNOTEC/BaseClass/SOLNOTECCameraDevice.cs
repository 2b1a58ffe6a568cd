/*
 * Defines camera moves, power states, a stream description and the camera device. The device holds
 * capability flags and readings that the hardware driver writes back. Each set method raises the
 * base onCommand with its own name, taken from nameof, and its arguments in declared order. A
 * handler therefore matches on that string and reads the arguments by position. Nothing is sent
 * while no handler is attached. A stream's signature joins all its published fields with "|".
 */
namespace SOLNOTEC.BaseClass;

/// <summary>The moves a camera can hold or step.</summary>
public enum SOLNOTECCameraMove
{
    /// <summary>
    /// Members have implicit numbers from 0 (left) to 13 (brightnessDown). SOLNOTECAction.getType
    /// maps numbers with Enum.ToObject, so inserting a member shifts every later number.
    /// </summary>
    left,
    right,
    up,
    down,
    upLeft,
    upRight,
    downLeft,
    downRight,
    zoomIn,
    zoomOut,
    focusCloser,
    focusFarther,
    brightnessUp,
    brightnessDown,
}

/// <summary>The power states a device reports.</summary>
public enum SOLNOTECPowerState
{
    /// <summary>
    /// off is 0, so a new camera reports power off until the driver writes a state.
    /// </summary>
    off,
    poweringOn,
    on,
    poweringOff,
}

/// <summary>One stream a camera offers.</summary>
public class SOLNOTECCameraStream
{
    public string id { get; set; }
    public string name { get; set; }
    public string url { get; set; }
    public string protocol { get; set; }
    public bool isActive { get; set; }
    public bool hasAudio { get; set; }
    public long bitrate { get; set; }
    public string audioEncoding { get; set; }
    public string videoEncoding { get; set; }
    public int width { get; set; }
    public int height { get; set; }
    public double frameRate { get; set; }

    /// <summary>Changes whenever anything published of the stream changes.</summary>
    public string signature => string.Join("|", id, name, url, protocol, isActive, hasAudio, bitrate, audioEncoding, videoEncoding, width, height, frameRate) + ";";
}

/// <summary>A camera: moves, orientation, zoom, focus, brightness, privacy, power and presets.</summary>
public class SOLNOTECCameraDevice : SOLNOTECBaseDevice
{
    public List<SOLNOTECCameraStream> streams { get; set; } = new List<SOLNOTECCameraStream>();
    public bool hasPanTilt { get; set; }
    public bool hasDiagonal { get; set; }
    public bool hasStep { get; set; }
    public bool hasOrientation { get; set; }
    public bool hasZoom { get; set; }
    public bool hasZoomLevel { get; set; }
    public bool hasFocus { get; set; }
    public bool hasFocusLevel { get; set; }
    public bool hasAutoFocus { get; set; }
    public bool hasBrightness { get; set; }
    public bool hasAutoBrightness { get; set; }
    public bool hasPrivacy { get; set; }
    public bool hasPower { get; set; }
    public bool hasPresetSave { get; set; }
    /// <summary>Number of presets, numbered from 1.</summary>
    public int presets { get; set; }
    /// <summary>
    /// Each range starts as 0..0, step 1, value 0, so min equals max until the driver writes
    /// limits.
    /// </summary>
    public SOLNOTECRange pan { get; set; } = new SOLNOTECRange();
    public SOLNOTECRange tilt { get; set; } = new SOLNOTECRange();
    public SOLNOTECRange zoom { get; set; } = new SOLNOTECRange();
    public SOLNOTECRange focus { get; set; } = new SOLNOTECRange();
    public SOLNOTECRange brightness { get; set; } = new SOLNOTECRange();
    public bool autoFocus { get; set; }
    public bool autoBrightness { get; set; }
    public bool isPrivacy { get; set; }
    public SOLNOTECPowerState power { get; set; }

    /// <summary>
    /// Sends "setMove" with args [move, panSpeed, tiltSpeed].
    /// </summary>
    public void setMove(SOLNOTECCameraMove move, double panSpeed, double tiltSpeed) => send(nameof(setMove), move, panSpeed, tiltSpeed);
    public void setStep(SOLNOTECCameraMove move, double panSpeed, double tiltSpeed) => send(nameof(setStep), move, panSpeed, tiltSpeed);
    public void setMoveStop(SOLNOTECCameraMove move) => send(nameof(setMoveStop), move);
    /// <summary>
    /// A null pan or tilt stays null in the args. For example, setOrientation(null, 10, 1, 1) sends
    /// [null, 10.0, 1.0, 1.0].
    /// </summary>
    public void setOrientation(double? pan, double? tilt, double panSpeed, double tiltSpeed) => send(nameof(setOrientation), pan, tilt, panSpeed, tiltSpeed);
    public void setZoom(double value, double? speed) => send(nameof(setZoom), value, speed);
    public void setFocus(double value) => send(nameof(setFocus), value);
    /// <summary>
    /// With no arguments, params yields an empty array, not null.
    /// </summary>
    public void setFocusTrigger() => send(nameof(setFocusTrigger));
    public void setAutoFocus(bool on) => send(nameof(setAutoFocus), on);
    public void setBrightness(double value) => send(nameof(setBrightness), value);
    public void setAutoBrightness(bool on) => send(nameof(setAutoBrightness), on);
    public void setPrivacy(bool on) => send(nameof(setPrivacy), on);
    public void setPower(bool on) => send(nameof(setPower), on);
    /// <summary>
    /// The preset number is passed on without a check against presets.
    /// </summary>
    public void setPresetRecall(int preset) => send(nameof(setPresetRecall), preset);
    public void setPresetSave(int preset) => send(nameof(setPresetSave), preset);
}
