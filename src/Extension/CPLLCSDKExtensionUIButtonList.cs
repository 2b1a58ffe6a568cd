namespace SOLNOTEC.SDK.Extension;

/// <summary>A list of named buttons; a press hands on the pressed button's name.</summary>
public class CPLLCSDKExtensionUIButtonList : CPLLCSDKExtensionUIBase
{
    private readonly List<CPLLCSDKExtensionUIButton> buttons = new List<CPLLCSDKExtensionUIButton>();
    private readonly List<string> names = new List<string>();
    private bool enabled = true;

    public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, string type, int id, string item, int number) : base(owner, owner?.Settings, type, id)
    {
        setSlotCount(Math.Max(0, number));
        Prefix = "buttonList";
        Item = item;
        for (int i = 0; i < getSlotCount(); i++)
        {
            buttons.Add(new CPLLCSDKExtensionUIButton(owner, item, id + i, new CPLLCSDKUIXButton { text = $"{item} {i + 1}", uiText = string.Empty, noAttributes = true }));
        }
    }

    public string Item { get; }

    /// <summary>Runs with the name of the button pressed.</summary>
    public Action<string> onButtonPressed { get; set; }

    public IReadOnlyList<string> Names => names;

    public override IEnumerable<CPLLCSDKExtensionUIBase> ChildElements => buttons;

    public override void Link(bool isTesting = false)
    {
        base.Link(isTesting);
        for (int i = 0; i < buttons.Count; i++)
        {
            var index = i;
            buttons[i].onButtonPressed = () => { if (index < names.Count) { press(names[index]); } };
        }
    }

    /// <summary>Names the buttons in order; buttons past the names are hidden.</summary>
    public void setNames(IEnumerable<string> values)
    {
        names.Clear();
        names.AddRange((values ?? Enumerable.Empty<string>()).Take(getSlotCount()));
        showButtons();
    }

    protected virtual void press(string name)
    {
        onConsole?.Invoke($"{Id} {Item} pressed [{name}].");
        onButtonPressed?.Invoke(name);
    }

    public override void initializeUI() => updateUI(true, enabled);

    /// <summary>Publishes the list's state; its named buttons follow it.</summary>
    public override void updateUI(bool visible = true, bool enabled = true)
    {
        this.enabled = enabled;
        base.updateUI(visible, enabled);
        showButtons();
    }

    /// <summary>Shows the named buttons; the rest are hidden.</summary>
    protected void showButtons()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            var named = i < names.Count;
            buttons[i].updateUI(named ? names[i] : string.Empty, buttons[i].Value.icon, named, named && enabled && isEnabled(names[i]));
        }
    }

    /// <summary>Whether the named button can be pressed.</summary>
    protected virtual bool isEnabled(string name) => true;

    public override string createUI(int indent = 12) =>
        CPLLCSDKUIX.uiControlGroupBegin(Item, indent) + string.Concat(buttons.Select(b => b.createUI(indent + 3))) + CPLLCSDKUIX.uiControlGroupEnd(indent);
}
