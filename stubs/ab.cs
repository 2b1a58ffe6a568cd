// Stand-in: the string table that an obfuscator would have put into the product. It cannot be
// had, so fr(id) returns an opaque token built from the id alone; it decodes nothing and holds no
// text of the real strings. An id that the code passes to string.Format with n values gets the n
// placeholders {0} .. {n-1} after its token (table below, read off the calls), so keys built from
// it stay apart for different values.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static class ab
{
    /// <summary>Ids formatted by the code, with the number of values each is formatted with.</summary>
    private static readonly Dictionary<int, int> formatted = new Dictionary<int, int>
    {
        // 1 value
        [-1208996191] = 1, [-1208996175] = 1, [-1208948939] = 1, [-1208943846] = 1, [-1208943639] = 1,
        // 2 values
        [-1208993207] = 2, [-1208993191] = 2, [-1208958071] = 2, [-1208948950] = 2, [-1208944198] = 2, [-1208943623] = 2,
        // 3 values
        [-1208997336] = 3, [-1208997173] = 3, [-1208997148] = 3, [-1208996798] = 3, [-1208996753] = 3, [-1208996454] = 3,
        [-1208996423] = 3, [-1208996150] = 3, [-1208996135] = 3, [-1208993551] = 3, [-1208961548] = 3, [-1208957912] = 3,
        [-1208954759] = 3, [-1208954167] = 3, [-1208953152] = 3, [-1208948924] = 3, [-1208944257] = 3,
        // 4 values
        [-1208999299] = 4, [-1208998610] = 4, [-1208996711] = 4, [-1208996384] = 4, [-1208996038] = 4, [-1208995974] = 4,
        [-1208995901] = 4, [-1208995818] = 4, [-1208958424] = 4, [-1208957639] = 4, [-1208957514] = 4, [-1208957009] = 4,
        [-1208949063] = 4,
        // 5 values
        [-1208997368] = 5, [-1208997263] = 5, [-1208996698] = 5, [-1208996598] = 5, [-1208996527] = 5, [-1208996194] = 5,
        [-1208957026] = 5, [-1208956952] = 5, [-1208949127] = 5,
        // 6 values
        [-1208996386] = 6, [-1208995914] = 6, [-1208995860] = 6, [-1208974053] = 6, [-1208957192] = 6,
        // 7 values
        [-1208957551] = 7,
    };

    /// <summary>The same token for the same id, a different one for each id; braces only for formatted ids.</summary>
    public static string fr(int id) => "ab" + ((uint)id).ToString("x8", CultureInfo.InvariantCulture)
        + string.Concat(Enumerable.Range(0, formatted.GetValueOrDefault(id)).Select(i => "_{" + i + "}"));
}
