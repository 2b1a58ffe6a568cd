/*
 * Extends a button with name and status properties. updateUI sets those two properties before
 * handing text, icon, visible and enabled to the base button's updateUI.
 */
namespace SOLNOTEC.SDK.Extension;

/// <summary>A button that shows a name, a status label and an icon, and opens a page.</summary>
public class CPLLCSDKExtensionUIStatusButton : CPLLCSDKExtensionUIButton
{
    public CPLLCSDKExtensionUIStatusButton(ICPLLCOwner owner, string item, int id, CPLLCSDKUIXButton button) : base(owner, item, id, button)
    {
        Prefix = "statusButton";
    }

    protected string prName => Id + "Name";
    protected string prStatus => Id + "Status";

    public override void establishProperties()
    {
        base.establishProperties();
        addProperty<string>(prName);
        addProperty<string>(prStatus);
    }

    /// <summary>
    /// The initial state comes from the button definition: text as the name, uiFeedback as the
    /// status, uiText as the text, and active as enabled.
    /// </summary>
    public override void initializeUI() => updateUI(Value.text, Value.uiFeedback, Value.icon, Value.uiText, true, Value.active);

    public void updateUI(string name, string status, string icon, string text, bool visible, bool enabled)
    {
        setProperty(prName, name);
        setProperty(prStatus, status);
        updateUI(text, icon, visible, enabled);
    }

    /// <summary>
    /// The press action and navigation are bound only when the definition has them; otherwise null
    /// is passed.
    /// </summary>
    public override string createUI(int indent = 12) => uiControl(indent, "statusButton", ("name", prName), ("status", prStatus), ("text", prText), ("icon", prIcon),
        ("action", Value.hasAction ? caPress : null), ("navigation", Value.hasNavigation ? Value.navigation : null));
}
