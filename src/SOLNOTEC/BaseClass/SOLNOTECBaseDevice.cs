namespace SOLNOTEC.BaseClass;

/// <summary>
/// What a device reports, and the way its commands leave: every command is raised through
/// onCommand with its name and arguments. A hardware driver handles it and writes back the
/// fields the device reports.
/// </summary>
public class SOLNOTECBaseDevice
{
    public string Name { get; set; }
    public string ID { get; set; }
    public string Model { get; set; }
    public bool isAvailable { get; set; } = true;
    public bool isOn { get; set; }
    public bool hasPolling { get; set; }

    /// <summary>Raised with each command's name and arguments.</summary>
    public event Action<string, object[]> onCommand;

    protected void send(string command, params object[] args) => onCommand?.Invoke(command, args);
}
