namespace SOLNOTEC.SDK.Device;

using SOLNOTEC.BaseClass;

/// <summary>A heating and cooling device as an overview lists it: its mode and current temperature.</summary>
public class CPLLCHVACDevice : SOLNOTECBaseDevice
{
    /// <summary>"off", "heat", "cool" or "auto".</summary>
    public string mode { get; set; } = "off";
    public double currentTemp { get; set; }

    public void setMode(string mode) => send(nameof(setMode), mode);
}
