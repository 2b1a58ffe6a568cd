/*
 * Caches four texts and publishes them as Text1 to Text4 properties, so initializeUI can republish
 * the last texts set. The rows count is only handed to the UI.
 */
namespace SOLNOTEC.SDK.Extension;

/// <summary>A block of text: up to four texts, shown in the given number of rows.</summary>
public class CPLLCSDKExtensionUITextDisplay : CPLLCSDKExtensionUIBase
{
    public const int cTexts = 4;

    private readonly string[] texts = Enumerable.Repeat(string.Empty, cTexts).ToArray();
    private readonly int rows;

    public CPLLCSDKExtensionUITextDisplay(ICPLLCOwner owner, string item, int id, int rows) : base(owner, owner?.Settings, item, id)
    {
        Prefix = "text";
        this.rows = rows;
    }

    protected string prText(int index) => Id + "Text" + (index + 1);

    public override void establishProperties()
    {
        base.establishProperties();
        for (int i = 0; i < cTexts; i++) { addProperty<string>(prText(i)); }
    }

    public override void initializeUI()
    {
        base.initializeUI();
        setText(texts);
    }

    /// <summary>Sets the texts in order; texts not given are cleared.</summary>
    public void setText(params string[] values)
    {
        for (int i = 0; i < cTexts; i++)
        {
            // Null and missing entries become empty, e.g. setText("a") gives Text1 "a" and Text2
            // to Text4 empty. Values past the fourth are ignored.
            texts[i] = i < values.Length ? values[i] ?? string.Empty : string.Empty;
            setProperty(prText(i), texts[i]);
        }
    }

    public override string createUI(int indent = 12) =>
        uiControl(indent, "textDisplay", new (string, object)[] { ("rows", rows) }.Concat(Enumerable.Range(0, cTexts).Select(i => ("text" + (i + 1), (object)prText(i)))).ToArray());
}
