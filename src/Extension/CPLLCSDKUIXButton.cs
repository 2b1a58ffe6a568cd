namespace SOLNOTEC.SDK.Extension;

/// <summary>What a button shows and does.</summary>
public class CPLLCSDKUIXButton
{
    public int index { get; set; }
    /// <summary>The button's name, used for its attribute, action and event.</summary>
    public string text { get; set; }
    /// <summary>The text shown on the button.</summary>
    public string uiText { get; set; }
    public string icon { get; set; }
    /// <summary>A status line shown beside the text.</summary>
    public string uiFeedback { get; set; }
    /// <summary>The button starts enabled.</summary>
    public bool active { get; set; } = true;
    /// <summary>A press runs an action.</summary>
    public bool hasAction { get; set; } = true;
    /// <summary>A press opens the page named by navigation.</summary>
    public bool hasNavigation { get; set; }
    public string navigation { get; set; }
    public bool hasStatusIcon { get; set; }
    /// <summary>The button adds no configuration item for its text.</summary>
    public bool noAttributes { get; set; }
}
