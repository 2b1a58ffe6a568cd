namespace SOLNOTEC.BaseClass;

using SOLNOTEC.SDK;

/// <summary>
/// One property the driver publishes. Setting the value tells the owner's change tracker; the
/// optional constructor arguments are recorded as the property's definition.
/// </summary>
public class SOLNOTECProperty
{
    private object value;

    public SOLNOTECProperty(ICPLLCOwner owner, string name, Type type, string range = null, string availableValues = null, string group = null, string label = null,
        bool isHidden = false, bool isWriteable = false, bool isNullable = false, string typeName = null, string relativeRange = null)
    {
        Owner = owner;
        Name = name;
        Type = type;
        Range = range;
        AvailableValues = availableValues;
        Group = group;
        Label = label;
        this.isHidden = isHidden;
        this.isWriteable = isWriteable;
        this.isNullable = isNullable;
        TypeName = typeName;
        RelativeRange = relativeRange;
    }

    public ICPLLCOwner Owner { get; }
    public string Name { get; }
    public Type Type { get; }
    /// <summary>Name of the property holding the value's range.</summary>
    public string Range { get; }
    /// <summary>Name of the property holding the values offered.</summary>
    public string AvailableValues { get; }
    public string Group { get; }
    public string Label { get; }
    public bool isHidden { get; }
    public bool isWriteable { get; }
    public bool isNullable { get; }
    /// <summary>Name of the host's data type of the value.</summary>
    public string TypeName { get; }
    /// <summary>Name of the property holding the value's relative range.</summary>
    public string RelativeRange { get; }

    public object Value
    {
        get => value;
        set
        {
            this.value = value;
            Owner.Entity.PropertyChangeTracker.PropertyChanged(Name, value);
        }
    }
}

/// <summary>A property with a typed value.</summary>
public class SOLNOTECProperty<T> : SOLNOTECProperty
{
    public SOLNOTECProperty(ICPLLCOwner owner, string name, string range = null, string availableValues = null, string group = null, string label = null,
        bool isHidden = false, bool isWriteable = false, bool isNullable = false, string typeName = null, string relativeRange = null)
        : base(owner, name, typeof(T), range, availableValues, group, label, isHidden, isWriteable, isNullable, typeName, relativeRange)
    {
    }

    public new T Value
    {
        get => base.Value is T value ? value : default;
        set => base.Value = value;
    }
}
