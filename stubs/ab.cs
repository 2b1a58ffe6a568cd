// Stand-in: the string table that an obfuscator would have put into the product. It cannot be
// had, so fr(id) returns an opaque token built from the id alone; it decodes nothing.
using System.Globalization;

public static class ab
{
    /// <summary>The same token for the same id, a different one for each id, with no braces.</summary>
    public static string fr(int id) => "ab" + ((uint)id).ToString("x8", CultureInfo.InvariantCulture);
}
