namespace SOLNOTEC.SDK;

using SOLNOTEC.BaseClass;

/// <summary>The configuration store behind owner.Configuration: the items of the page being built and the values the host applied.</summary>
public class CPLLCConfiguration
{
    /// <summary>One item of a configuration page; Kind is step, number, string or bool.</summary>
    public sealed record Item(string Kind, string Key, string Label, string Description, object Default, long Min = 0, long Max = 0, bool isRequired = false, bool isAdvanced = false);

    private readonly List<Item> items = new List<Item>();
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public IReadOnlyList<Item> Items => items;

    internal void begin() => items.Clear();

    internal void apply(IDictionary<string, object> applied)
    {
        foreach (var pair in applied) { values[pair.Key] = pair.Value; }
    }

    public void addStep(string title) => items.Add(new Item("step", title, title, null, null));

    public void addPolling(SOLNOTECBaseDevice device) =>
        addNumber(CPLLCID.POLLING, "Polling", "Seconds between polls of " + device.Name, CPLLCID.POLLING_DEFAULT, 1, 3600, false, false);

    public void addNumber(string key, string label, string description, long value, long min, long max, bool isRequired, bool isAdvanced) =>
        items.Add(new Item("number", key, label, description, value, min, max, isRequired, isAdvanced));

    public void addString(string key, string label, string description, string value, bool isRequired, bool isAdvanced) =>
        items.Add(new Item("string", key, label, description, value, 0, 0, isRequired, isAdvanced));

    public void addBool(string key, string label, string description, bool value) =>
        items.Add(new Item("bool", key, label, description, value));

    /// <summary>True when the key is an item of the page or has an applied value.</summary>
    public bool has(string key) => values.ContainsKey(key) || items.Any(i => i.Key == key);

    /// <summary>The applied value, else the item's default, else null.</summary>
    public object get(string key) => values.TryGetValue(key, out var value) ? value : items.LastOrDefault(i => i.Key == key)?.Default;

    public long getLong(string key) => Convert.ToInt64(get(key) ?? 0L);

    public string getString(string key) => get(key)?.ToString();

    public bool getBool(string key) => Convert.ToBoolean(get(key) ?? false);
}
