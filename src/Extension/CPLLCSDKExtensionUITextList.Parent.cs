/*
 * Combines a header display, Previous and Next buttons, and one single-row display per slot into
 * one group. setItems stores the texts and shows page 0. showPage clamps the page, writes the
 * header and rows, and enables the buttons. The buttons wired in Link call showPage with the page
 * before or after, and initializeUI reuses the stored page.
 */
namespace SOLNOTEC.SDK.Extension;

/// <summary>
/// A list of texts shown a page at a time: a header with the item and the page, previous and
/// next buttons that turn the page, and a row per text of the page.
/// </summary>
public partial class CPLLCSDKExtensionUITextList
{
    public const int cRows = 5;

    private readonly List<string> items = new List<string>();
    private int page;

    public CPLLCSDKExtensionUITextList(ICPLLCOwner owner, string type, int id, string item, int number = cRows) : base(owner, owner?.Settings, type, id)
    {
        // A number below 1 becomes 1.
        setSlotCount(Math.Max(1, number));
        Prefix = "textList";
        Item = item;
        Header = new CPLLCSDKExtensionUITextDisplay(owner, item, id, 1);
        Previous = new CPLLCSDKExtensionUIButton(owner, item, id + 1, new CPLLCSDKUIXButton { text = "Previous", uiText = "Previous", icon = "previous", noAttributes = true }) { hasSequence = false, hasEvent = false };
        Next = new CPLLCSDKExtensionUIButton(owner, item, id + 2, new CPLLCSDKUIXButton { text = "Next", uiText = "Next", icon = "next", noAttributes = true }) { hasSequence = false, hasEvent = false };
        // Each row is a one-row display with id id + 10 + i, so rows sit ten and more past the
        // list's id.
        Rows = Enumerable.Range(0, getSlotCount()).Select(i => new CPLLCSDKExtensionUITextDisplay(owner, item, id + 10 + i, 1)).ToList();
    }

    public string Item { get; }
    public CPLLCSDKExtensionUITextDisplay Header { get; }
    public CPLLCSDKExtensionUIButton Previous { get; }
    public CPLLCSDKExtensionUIButton Next { get; }
    public List<CPLLCSDKExtensionUITextDisplay> Rows { get; }

    /// <summary>The page shown, from 0.</summary>
    public int Page => page;
    /// <summary>
    /// This is ceiling division with a floor of 1: 12 items on 5 rows give (12 + 4) / 5 = 3 pages,
    /// and 0 items give 1.
    /// </summary>
    public int Pages => Math.Max(1, (items.Count + Rows.Count - 1) / Rows.Count);

    public override void Link(bool isTesting = false)
    {
        base.Link(isTesting);
        Previous.onButtonPressed = () => showPage(page - 1);
        Next.onButtonPressed = () => showPage(page + 1);
    }

    /// <summary>Takes the texts to list and shows the first page.</summary>
    public void setItems(IEnumerable<string> values)
    {
        items.Clear();
        items.AddRange(values ?? Enumerable.Empty<string>());
        showPage(0);
    }

    /// <summary>Shows a page, kept within the pages there are.</summary>
    public void showPage(int value)
    {
        // Clamps to 0..Pages - 1, and since Pages is at least 1 the result is never negative; e.g.
        // showPage(7) with 3 pages shows page 2.
        page = Math.Max(0, Math.Min(Pages - 1, value));
        onConsole?.Invoke($"{Id} {Item} page {page + 1} of {Pages}.");
        Header.setText(Item, $"{page + 1}/{Pages}");
        for (int i = 0; i < Rows.Count; i++)
        {
            // With 12 items and 5 rows, page 2 shows items 10 and 11, while rows 3 to 5 are
            // cleared and hidden.
            var index = page * Rows.Count + i;
            Rows[i].setText(index < items.Count ? items[index] : string.Empty);
            Rows[i].updateUI(index < items.Count, true);
        }
        // Previous is disabled on the first page and Next on the last, so with one page both are
        // disabled.
        Previous.updateUI(Previous.Value.uiText, Previous.Value.icon, true, page > 0);
        Next.updateUI(Next.Value.uiText, Next.Value.icon, true, page < Pages - 1);
    }

    public override void initializeUI()
    {
        base.initializeUI();
        // Re-shows the current page rather than page 0, so items set before the UI started appear.
        showPage(page);
    }

    public override string createUI(int indent = 12) =>
        CPLLCSDKUIX.uiControlGroupBegin(Item, indent) + Header.createUI(indent + 3) +
        CPLLCSDKUIX.uiButtonGroupBegin(indent + 3) + Previous.createUI(indent + 6) + Next.createUI(indent + 6) + CPLLCSDKUIX.uiButtonGroupEnd(indent + 3) +
        string.Concat(Rows.Select(row => row.createUI(indent + 3))) + CPLLCSDKUIX.uiControlGroupEnd(indent);
}
