/*
 * Lists a text list's child UI elements for callers that walk the element tree.
 */
namespace SOLNOTEC.SDK.Extension;

#nullable disable

using SOLNOTEC.BaseClass;
using SOLNOTEC.XPanel;
using global::System.Linq;

/// <summary>Device Driver SDK Extension</summary>
public partial class CPLLCSDKExtensionUITextList : CPLLCSDKExtensionUIBase
{
    /// <summary>Return all the child elements created</summary>
    public override IEnumerable<CPLLCSDKExtensionUIBase> ChildElements
    {
        // Lazy iterator: the three navigation elements come first, each only when non-null, then
        // the rows, so a list with only rows yields just those.
        get
        {
            if (Header != null)
                yield return Header;

            if (Previous != null)
                yield return Previous;

            if (Next != null)
                yield return Next;

            // Rows is not null-checked, so it must be set before enumeration; rows keep their
            // stored order.
            foreach (CPLLCSDKExtensionUITextDisplay item in Rows)
            {
                yield return item;
            }
        }
    }
}
