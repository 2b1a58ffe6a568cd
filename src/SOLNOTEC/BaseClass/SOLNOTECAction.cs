namespace SOLNOTEC.BaseClass;

using System.Globalization;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.SDK;

/// <summary>
/// One action the driver publishes. Its parameters and return type are recorded as its
/// definition; the host runs it through Execute once it is created.
/// </summary>
public class SOLNOTECAction
{
    /// <summary>One parameter of an action; the names refer to the properties holding ranges and offered values.</summary>
    public sealed record Parameter(string Name, Type Type, string Range, string Subscription, string AvailableValues, bool isOptional, bool isNullable, string Group, string TypeName);

    private bool logError = true;

    public SOLNOTECAction(ICPLLCOwner owner, string name)
    {
        Owner = owner;
        Name = name;
    }

    public ICPLLCOwner Owner { get; }
    public string Name { get; }
    /// <summary>Set for actions offered to the host's sequences.</summary>
    public string Label { get; set; }
    public List<Parameter> Parameters { get; } = new List<Parameter>();
    public Type ReturnType { get; private set; }
    public bool isCreated { get; private set; }

    public Action<string> onConsole;
    public Action<string, Exception> onException;

    /// <summary>Runs with the action's name and the parameters the host passed.</summary>
    public event Action<string, IDictionary<string, DriverEntityValue>> onExecuted;

    /// <summary>When set, its result is what the action returns.</summary>
    public Func<string, IDictionary<string, DriverEntityValue>, object> onExecute;

    /// <summary>What the action returns when onExecute is not set.</summary>
    public object returnedValue;

    public void AddParameter<T>(string name, string range = null, string subscription = null, string availableValues = null,
        bool isOptional = false, bool isNullable = false, string group = null, string typeName = null)
    {
        Parameters.Add(new Parameter(name, typeof(T), range, subscription, availableValues, isOptional, isNullable, group, typeName));
    }

    public void AddEnumParameter<T>(string name, string typeName) where T : Enum => AddParameter<T>(name, typeName: typeName);

    public void AddReturn<T>() => ReturnType = typeof(T);

    /// <summary>Completes the definition; with logError, a failing handler is reported to onException.</summary>
    public void Create(bool logError = true)
    {
        this.logError = logError;
        isCreated = true;
    }

    /// <summary>Called by the host: runs the handlers and returns onExecute's result, else returnedValue.</summary>
    public object Execute(IDictionary<string, DriverEntityValue> parameters = null)
    {
        if (!isCreated) { return null; }
        parameters ??= new Dictionary<string, DriverEntityValue>();
        onConsole?.Invoke($"[{Name}] Executing with [{string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value?.Value))}].");
        try
        {
            onExecuted?.Invoke(Name, parameters);
            if (onExecute != null) { return onExecute(Name, parameters); }
        }
        catch (Exception e)
        {
            if (logError) { onException?.Invoke($"[{Name}] Exception executing action.", e); }
        }
        return returnedValue;
    }

    /// <summary>Creates and registers a parameterless action.</summary>
    public static SOLNOTECAction UI(ICPLLCOwner owner, string name)
    {
        var action = new SOLNOTECAction(owner, name);
        action.Create();
        owner.Actions[name] = action;
        return action;
    }

    private static object get(IDictionary<string, DriverEntityValue> parameters, string name) => parameters[name]?.Value;

    private static object getNull(IDictionary<string, DriverEntityValue> parameters, string name) =>
        parameters != null && parameters.TryGetValue(name, out var value) ? value?.Value : null;

    public static bool getBool(IDictionary<string, DriverEntityValue> parameters, string name) => Convert.ToBoolean(get(parameters, name), CultureInfo.InvariantCulture);

    public static long getLong(IDictionary<string, DriverEntityValue> parameters, string name) => Convert.ToInt64(get(parameters, name), CultureInfo.InvariantCulture);

    public static double getDouble(IDictionary<string, DriverEntityValue> parameters, string name) => Convert.ToDouble(get(parameters, name), CultureInfo.InvariantCulture);

    public static double? getDoubleNull(IDictionary<string, DriverEntityValue> parameters, string name) =>
        getNull(parameters, name) is object value ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : null;

    public static string getString(IDictionary<string, DriverEntityValue> parameters, string name) => Convert.ToString(get(parameters, name), CultureInfo.InvariantCulture);

    /// <summary>Reads an enum given as itself, its name or its number.</summary>
    public static T getType<T>(IDictionary<string, DriverEntityValue> parameters, string name) where T : struct, Enum
    {
        var value = get(parameters, name);
        return value switch
        {
            T typed => typed,
            string text => Enum.Parse<T>(text, true),
            _ => (T)Enum.ToObject(typeof(T), value),
        };
    }

    public static string getDoubleDisplay(double? value) => value?.ToString(CultureInfo.InvariantCulture) ?? "null";
}
