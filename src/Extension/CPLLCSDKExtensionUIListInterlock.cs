namespace SOLNOTEC.SDK.Extension;

/// <summary>A button list of which one is selected at a time: a press or setMode selects, Current is the selection.</summary>
public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
{
    public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, string type, int id, string item, int number) : base(owner, type, id, item, number)
    {
        Prefix = "listInterlock";
    }

    /// <summary>The selected name; empty when none is.</summary>
    public string Current { get; private set; } = string.Empty;

    protected override void press(string name)
    {
        setMode(name);
        base.press(name);
    }

    /// <summary>Selects the named button; a name not in the list selects none.</summary>
    public void setMode(string mode)
    {
        Current = Names.FirstOrDefault(n => string.Equals(n, mode?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
        showButtons();
    }

    /// <summary>The selected button is shown disabled.</summary>
    protected override bool isEnabled(string name) => name != Current;
}
