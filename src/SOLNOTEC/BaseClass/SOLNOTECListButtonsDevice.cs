namespace SOLNOTEC.BaseClass;

/// <summary>A device offered as a list of named buttons, such as the modes of a fireplace.</summary>
public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
{
    /// <summary>The kind of device the list shows.</summary>
    public string coverType { get; set; }

    /// <summary>The buttons' names, in order.</summary>
    public List<string> names { get; set; } = new List<string>();

    /// <summary>Sends the name of the button pressed.</summary>
    public void setButton(string name) => send(nameof(setButton), name);
}
