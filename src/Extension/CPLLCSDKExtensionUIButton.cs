namespace SOLNOTEC.SDK.Extension;

/// <summary>A button: text and icon, a press action (offered to sequences) and a pressed event.</summary>
public class CPLLCSDKExtensionUIButton : CPLLCSDKExtensionUIBase
{
    public CPLLCSDKExtensionUIButton(ICPLLCOwner owner, string item, int id, CPLLCSDKUIXButton button) : base(owner, owner?.Settings, item, id)
    {
        Prefix = "button";
        Value = button;
    }

    /// <summary>What the button shows and does; updateUI changes what is shown, not this.</summary>
    public CPLLCSDKUIXButton Value { get; }

    public Action onButtonPressed { get; set; }

    protected string prText => Id + "Text";
    protected string prIcon => Id + "Icon";
    protected string caPress => Id + "Press";
    protected string evPressed => Id + "Pressed";

    /// <summary>The text can be renamed in the configuration, unless noAttributes or no item is given.</summary>
    private bool hasAttributes => !Value.noAttributes && !string.IsNullOrEmpty(getType());

    public override void establishAttributes()
    {
        if (hasAttributes) { getOwner().Configuration.addString(Id, friendlyName(getType(), Value.text), "Text shown on the button", Value.uiText, false, false); }
    }

    public override void retrieveAttributes()
    {
        if (hasAttributes) { Value.uiText = getOwner().Configuration.getString(Id) ?? Value.uiText; }
    }

    public override void establishProperties()
    {
        base.establishProperties();
        addProperty<string>(prText);
        addProperty<string>(prIcon);
    }

    public override void establishActions()
    {
        if (!Value.hasAction) { return; }
        addAction(caPress, hasSequence ? friendlyName(getType(), Value.text) : null, parameters => press());
    }

    public override void establishEvents()
    {
        removeEvent(evPressed);
        if (hasEvent) { addEvent(evPressed, friendlyName(getType(), Value.text)); }
    }

    public override void initializeUI() => updateUI(Value.uiText, Value.icon, true, Value.active);

    public void updateUI(string text, string icon, bool visible, bool enabled)
    {
        setProperty(prText, text);
        setProperty(prIcon, icon);
        updateUI(visible, enabled);
    }

    /// <summary>A press while the owner is licensed runs onButtonPressed and raises the pressed event.</summary>
    public void press()
    {
        onConsole?.Invoke($"{Id} pressed [{Value.text}], active={isActive}.");
        if (!isActive) { return; }
        onButtonPressed?.Invoke();
        raiseEvent(evPressed);
    }

    public override string createUI(int indent = 12) => uiControl(indent, "button", ("text", prText), ("icon", prIcon),
        ("action", Value.hasAction ? caPress : null), ("navigation", Value.hasNavigation ? Value.navigation : null));
}
