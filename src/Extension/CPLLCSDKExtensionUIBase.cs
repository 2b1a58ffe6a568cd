namespace SOLNOTEC.SDK.Extension;

using System.Globalization;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;

/// <summary>
/// The base of every UI control: its owner, settings, type (item), id and slot count, its
/// lifecycle, whose defaults run the same step on each of ChildElements, and the helpers for
/// properties, sequence actions and events. Names of a control's properties, actions and events
/// start with its Id.
/// </summary>
public abstract class CPLLCSDKExtensionUIBase : ICPLLCExtension
{
    private ICPLLCOwner owner;
    private CPLLCSDKDeviceSettings settings;
    private string type;
    private int id;
    private int count;
    private Action<string> console;

    protected CPLLCSDKExtensionUIBase()
    {
    }

    protected CPLLCSDKExtensionUIBase(ICPLLCOwner owner, CPLLCSDKDeviceSettings settings, string type, int id)
    {
        setOwner(owner);
        setSettings(settings);
        setType(type);
        setId(id);
    }

    // owner, settings, type and id, set once by the constructor
    protected void setOwner(ICPLLCOwner value) => owner = value;
    protected void setSettings(CPLLCSDKDeviceSettings value) => settings = value;
    protected void setType(string value) => type = value;
    protected void setId(int value) => id = value;
    protected ICPLLCOwner getOwner() => owner;
    protected CPLLCSDKDeviceSettings getSettings() => settings;
    protected string getType() => type;
    protected int getId() => id;

    /// <summary>The number of slots the control has.</summary>
    protected void setSlotCount(int value) => count = value;
    protected int getSlotCount() => count;

    /// <summary>The console handler as set, whatever the owner's testing state.</summary>
    protected Action<string> consoleHandler => console;

    /// <summary>Console output, handed out only while the owner is testing (or there is none).</summary>
    public Action<string> onConsole
    {
        get => (owner?.isTesting ?? true) ? console : null;
        set => console = value;
    }

    public Action<string, Exception> onException { get; set; }

    /// <summary>Starts the Id, naming the kind of control.</summary>
    public string Prefix { get; set; }

    public string Id => Prefix + id.ToString(CultureInfo.InvariantCulture);

    /// <summary>The control publishes whether it is visible.</summary>
    public bool hasVisible { get; set; } = true;

    /// <summary>The control publishes whether it is enabled.</summary>
    public bool hasEnable { get; set; } = true;

    /// <summary>The control's action is offered to the host's sequences.</summary>
    public bool hasSequence { get; set; } = true;

    /// <summary>The control keeps its value in the configuration.</summary>
    public bool hasSave { get; set; } = true;

    /// <summary>The control publishes events.</summary>
    public bool hasEvent { get; set; } = true;

    /// <summary>Controls take input only while the owner is licensed.</summary>
    public bool isActive => owner?.isLicensed ?? false;

    protected string prVisible => Id + "Visible";
    protected string prEnabled => Id + "Enabled";

    public virtual IEnumerable<CPLLCSDKExtensionUIBase> ChildElements => Enumerable.Empty<CPLLCSDKExtensionUIBase>();

    public virtual void Link(bool isTesting = false)
    {
        foreach (var child in ChildElements)
        {
            child.onConsole = consoleHandler;
            child.onException = onException;
            child.Link(isTesting);
        }
    }

    public virtual void establishAttributes()
    {
        foreach (var child in ChildElements) { child.establishAttributes(); }
    }

    public virtual void retrieveAttributes()
    {
        foreach (var child in ChildElements) { child.retrieveAttributes(); }
    }

    public virtual void establishProperties()
    {
        if (hasVisible) { addProperty<bool>(prVisible); }
        if (hasEnable) { addProperty<bool>(prEnabled); }
        foreach (var child in ChildElements) { child.establishProperties(); }
    }

    public virtual void establishActions()
    {
        foreach (var child in ChildElements) { child.establishActions(); }
    }

    public virtual void establishEvents()
    {
        foreach (var child in ChildElements) { child.establishEvents(); }
    }

    public virtual void initializeUI()
    {
        updateUI(true, true);
        foreach (var child in ChildElements) { child.initializeUI(); }
    }

    /// <summary>Publishes whether the control is visible and enabled.</summary>
    public virtual void updateUI(bool visible = true, bool enabled = true)
    {
        setProperty(prVisible, visible);
        setProperty(prEnabled, enabled);
    }

    public virtual string createUI(int indent = 12) => string.Concat(ChildElements.Select(child => child.createUI(indent)));

    public virtual void Dispose()
    {
        foreach (var child in ChildElements) { child.Dispose(); }
    }

    /// <summary>One element for this control, bound to its id, visibility and enabled state.</summary>
    protected string uiControl(int indent, string element, params (string Name, object Value)[] values) =>
        CPLLCSDKUIX.uiElement(indent, element, new (string, object)[] { ("id", Id), ("visible", hasVisible ? prVisible : null), ("enabled", hasEnable ? prEnabled : null) }.Concat(values).ToArray());

    public static string friendlyName(string item, string name) => string.IsNullOrEmpty(item) ? name : item + " " + name;

    //
    // properties
    //

    protected SOLNOTECProperty<T> addProperty<T>(string name, string range = null, string availableValues = null)
    {
        var property = new SOLNOTECProperty<T>(owner, name, range, availableValues, getType(), null, false, true);
        owner.Properties[name] = property;
        return property;
    }

    protected void removeProperty(string name) => owner.Properties.Remove(name);

    /// <summary>Publishes a value; a property not established yet is passed over.</summary>
    protected void setProperty<T>(string name, T value)
    {
        if (owner.Properties.TryGetValue(name, out var property)) { property.Value = value; }
    }

    //
    // actions
    //

    protected void removeAction(string name) => owner.Actions.Remove(name);

    /// <summary>Registers an action; define adds its parameters. A label offers it to sequences.</summary>
    protected SOLNOTECAction addAction(string name, string label, Action<IDictionary<string, DriverEntityValue>> handler, Action<SOLNOTECAction> define = null)
    {
        var action = new SOLNOTECAction(owner, name) { Label = label, onConsole = consoleHandler, onException = onException };
        define?.Invoke(action);
        action.Create();
        action.onExecuted += (a, parameters) => handler(parameters);
        owner.Actions[name] = action;
        return action;
    }

    protected void addSequenceAction(string name, string label, Action action) => addAction(name, label, parameters => action());

    protected void addSequenceAction<T>(string name, string label, string parameter, Action<T> action, object defaultValue = null, string range = null, string availableValues = null) =>
        addAction(name, label, parameters => action(value(parameters, parameter, defaultValue is T given ? given : default)),
            a => a.AddParameter<T>(parameter, range, null, availableValues, defaultValue != null));

    protected void addSequenceAction<T1, T2>(string name, string label, string parameter1, string parameter2, Action<T1, T2> action, T2 defaultValue2, string availableValues1, string range2) =>
        addAction(name, label, parameters => action(value(parameters, parameter1, default(T1)), value(parameters, parameter2, defaultValue2)),
            a =>
            {
                a.AddParameter<T1>(parameter1, null, null, availableValues1);
                a.AddParameter<T2>(parameter2, range2, null, null, true);
            });

    /// <summary>A parameter's value as T, or the default when the host left it out.</summary>
    protected static T value<T>(IDictionary<string, DriverEntityValue> parameters, string name, T defaultValue) =>
        !parameters.TryGetValue(name, out var given) || given?.Value == null ? defaultValue :
        given.Value is T typed ? typed : (T)Convert.ChangeType(given.Value, typeof(T), CultureInfo.InvariantCulture);

    //
    // events
    //

    protected void removeEvent(string name) => SOLNOTECEvent.Remove(owner, name);

    protected void addEvent(string name, string label) => owner.Events[name] = new SOLNOTECEvent(owner, name, label, true);

    protected void raiseEvent(string name)
    {
        if (owner.Events.TryGetValue(name, out var e)) { e.Trigger(); }
    }
}
