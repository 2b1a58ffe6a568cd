/*
 * Keeps one on/off state in step across a configuration item, the owner's base isEnabled and a
 * child toggle switch. Every change goes through setState, whether it comes from configuration or
 * from the toggle's action.
 */
namespace SOLNOTEC.SDK.Extension;

/// <summary>
/// The switch that enables or disables the driver's screen: a toggle switch whose state starts
/// from a configuration item and is the owner's isEnabled.
/// </summary>
public class CPLLCSDKExtensionUIEnableDisable : CPLLCSDKExtensionUIBase
{
    private readonly CPLLCSDKExtensionUIToggleSwitch toggle;

    public CPLLCSDKExtensionUIEnableDisable(ICPLLCOwner owner, string item, int id) : base(owner, owner?.Settings, item, id)
    {
        Prefix = "enableDisable";
        hasVisible = false;
        hasEnable = false;
        toggle = new CPLLCSDKExtensionUIToggleSwitch(owner, item, id, "Enabled", "Disabled") { hasSequence = false, hasSave = false };
        // The toggle's action only reports the requested value, and setState writes it back with
        // setValue. The switch therefore shows the new state only after State and isEnabled have
        // been updated.
        toggle.onValueChanged = setState;
    }

    public Action<bool> onValueChanged { get; set; }

    public bool State { get; private set; } = true;

    public override IEnumerable<CPLLCSDKExtensionUIBase> ChildElements { get { yield return toggle; } }

    public override void establishAttributes() => getOwner().Configuration.addBool(Id, friendlyName(getType(), "Enabled"), "The screen starts enabled", State);

    /// <summary>
    /// Reading configuration goes through setState, so the stored value also reaches isEnabled and
    /// the onValueChanged listeners, not only State.
    /// </summary>
    public override void retrieveAttributes() => setState(getOwner().Configuration.getBool(Id));

    public override void initializeUI()
    {
        toggle.initializeUI(friendlyName(getType(), "Enabled"));
        toggle.setValue(State);
    }

    private void setState(bool state)
    {
        onConsole?.Invoke($"{Id} state {state} (was {State}).");
        State = state;
        getOwner().Base.isEnabled = state;
        toggle.setValue(state);
        onValueChanged?.Invoke(state);
    }
}
