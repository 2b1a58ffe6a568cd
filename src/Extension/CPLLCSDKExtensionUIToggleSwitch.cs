namespace SOLNOTEC.SDK.Extension;

/// <summary>
/// A switch with a label and a secondary line, which setValue fills with the on or off text. The
/// host sets it through its action; what it shows follows setValue, so a command shows only once
/// its result is reported.
/// </summary>
public class CPLLCSDKExtensionUIToggleSwitch : CPLLCSDKExtensionUIBase
{
    private string label;
    private bool value;

    public CPLLCSDKExtensionUIToggleSwitch(ICPLLCOwner owner, string item, int id, string onText, string offText) : base(owner, owner?.Settings, item, id)
    {
        Prefix = "toggle";
        OnText = onText;
        OffText = offText;
    }

    public Action<bool> onValueChanged { get; set; }
    public string OnText { get; set; }
    public string OffText { get; set; }

    /// <summary>The page a press on the label opens; null for none.</summary>
    public string Navigation { get; set; }

    protected string prLabel => Id + "Label";
    protected string prValue => Id + "Value";
    protected string prSecondary => Id + "Secondary";
    protected string caSet => Id + "Set";

    public override void establishProperties()
    {
        base.establishProperties();
        addProperty<string>(prLabel);
        addProperty<bool>(prValue);
        addProperty<string>(prSecondary);
    }

    public override void establishActions() =>
        addSequenceAction<bool>(caSet, hasSequence ? friendlyName(getType(), label) : null, "value", set);

    private void set(bool on)
    {
        onConsole?.Invoke($"{Id} set to {on} [{label}], active={isActive}.");
        if (!isActive) { return; }
        onValueChanged?.Invoke(on);
    }

    public void initializeUI(string label)
    {
        setLabel(label);
        initializeUI();
    }

    public override void initializeUI()
    {
        base.initializeUI();
        setValue(value);
    }

    public void setLabel(string text)
    {
        label = text;
        setProperty(prLabel, text);
    }

    public void setValue(bool on)
    {
        value = on;
        setProperty(prValue, on);
        setProperty(prSecondary, on ? OnText : OffText);
    }

    public void setSecondary(string text) => setProperty(prSecondary, text);

    public override string createUI(int indent = 12) => uiControl(indent, "toggleSwitch", ("label", prLabel), ("value", prValue),
        ("secondary", prSecondary), ("action", caSet), ("navigation", Navigation));
}
