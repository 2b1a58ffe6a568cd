/*
 * Builds screen markup as strings of XML elements. Each helper puts the given number of spaces in
 * front and a newline at the end. Attributes go through attributes, which drops null values,
 * writes booleans as lowercase true or false, formats other values in invariant culture and
 * escapes them. Screens sit at 6 spaces and pages at 9. Nothing tracks nesting, so callers must
 * pair each Begin with its End at the same indent.
 */
namespace SOLNOTEC.SDK.Extension;

using System.Globalization;
using System.Security;

/// <summary>Writes the screen markup: plain XML elements, indented by the given number of spaces.</summary>
public static class CPLLCSDKUIX
{
    private const int cScreenIndent = 6;
    private const int cPageIndent = 9;

    /// <summary>
    /// Example: ("home", true), ("icon", null) gives ` home="true"`. Invariant culture keeps 1.5 as
    /// "1.5" on any machine.
    /// </summary>
    private static string attributes((string Name, object Value)[] values) => string.Concat(values.Where(a => a.Value != null).Select(a =>
        $" {a.Name}=\"{SecurityElement.Escape(a.Value is bool b ? (b ? "true" : "false") : Convert.ToString(a.Value, CultureInfo.InvariantCulture))}\""));

    /// <summary>An empty element; attributes with a null value are left out.</summary>
    public static string uiElement(int indent, string name, params (string Name, object Value)[] values) => $"{new string(' ', indent)}<{name}{attributes(values)} />\n";

    public static string uiBegin(int indent, string name, params (string Name, object Value)[] values) => $"{new string(' ', indent)}<{name}{attributes(values)}>\n";

    public static string uiEnd(int indent, string name) => $"{new string(' ', indent)}</{name}>\n";

    /// <summary>
    /// All five flags are non-null bools, so every attribute is always written. uiHeader(true,
    /// false) gives `&lt;screen home="true" room="false" click="false" tileOnly="false"
    /// pin="false"&gt;` at indent 6.
    /// </summary>
    public static string uiHeader(bool hasHome, bool hasRoom, bool hasClick = false, bool hasTileOnly = false, bool hasPin = false) =>
        uiBegin(cScreenIndent, "screen", ("home", hasHome), ("room", hasRoom), ("click", hasClick), ("tileOnly", hasTileOnly), ("pin", hasPin));

    /// <summary>Closes the screen after the alerts given.</summary>
    public static string uiFooter(string alerts) => alerts + uiEnd(cScreenIndent, "screen");

    public static string uiPageBegin(string name, bool isMain) => uiBegin(cPageIndent, "page", ("name", name), ("main", isMain));

    /// <summary>
    /// When icon is null, its attribute is omitted.
    /// </summary>
    public static string uiPageBegin(string name, string title, string icon = null) => uiBegin(cPageIndent, "page", ("name", name), ("title", title), ("icon", icon));

    public static string uiPageEnd() => uiEnd(cPageIndent, "page");

    /// <summary>The property holding a page's subtitle.</summary>
    public static string uiPageSubTitle(string page) => page + "SubTitle";

    public static string uiControlGroupBegin(string name, int indent) => uiBegin(indent, "controlGroup", ("name", name));

    /// <summary>
    /// A null name drops the attribute, giving a bare `&lt;controlGroup&gt;`.
    /// </summary>
    public static string uiControlGroupBegin(int indent) => uiControlGroupBegin(null, indent);

    public static string uiControlGroupEnd(int indent) => uiEnd(indent, "controlGroup");

    public static string uiButtonGroupBegin(int indent) => uiBegin(indent, "buttonGroup");

    public static string uiButtonGroupEnd(int indent) => uiEnd(indent, "buttonGroup");

    /// <summary>The form a disabled screen shows, following the given property.</summary>
    public static string uiEnableDisable(string property) => uiElement(cPageIndent, "enableDisable", ("property", property));

    /// <summary>
    /// Gives the member's name, so eIconType.update becomes "update".
    /// </summary>
    public static string uiIcons(eIconType icon) => icon.ToString();

    /// <summary>
    /// Removes every char.IsWhiteSpace character, tabs and newlines included. For example, "Main
    /// Page\t" becomes "MainPage".
    /// </summary>
    public static string uiRemoveSpaces(string text) => string.Concat(text.Where(c => !char.IsWhiteSpace(c)));
}
