/*
 * Holds a clamped value of a numeric type, with a range and step, and exposes them as value, range
 * and label properties plus a set action. Both the host's action and setValue clamp, but only the
 * action raises onValueChanged. With hasSave, establishAttributes(value) adds a whole-number
 * configuration item, and retrieveAttributes loads it back for initializeUI to publish.
 */
namespace SOLNOTEC.SDK.Extension;

using Crestron.DeviceDrivers.EntityModel.Data;

/// <summary>
/// A slider over a range. The host moves it through its action; the value is clamped to the
/// range. With hasSave its value is a configuration item, and useGroup puts it in a group of its own.
/// </summary>
public class CPLLCSDKExtensionUISlider<T> : CPLLCSDKExtensionUIBase where T : struct, IComparable<T>
{
    /// <summary>
    /// Until setRange runs, minimum, maximum and step are default(T), so clamp turns any value into
    /// default(T). setRange therefore has to come before values are set.
    /// </summary>
    private T minimum;
    private T maximum;
    private T step;

    public CPLLCSDKExtensionUISlider(ICPLLCOwner owner, string item, int id, string units) : base(owner, owner?.Settings, item, id)
    {
        Prefix = "slider";
        Label = item;
        Units = units;
    }

    public Action<T> onValueChanged { get; set; }
    public string Label { get; set; }
    public string Units { get; set; }
    /// <summary>How the value is shown, e.g. "0°C".</summary>
    public string Format { get; set; }
    public bool useGroup { get; set; } = true;
    public T Value { get; private set; }

    protected string prValue => Id + "Value";
    protected string prRange => Id + "Range";
    protected string prLabel => Id + "Label";
    protected string caSet => Id + "Set";

    public void setRange(T min, T max, T step)
    {
        minimum = min;
        maximum = max;
        this.step = step;
        setProperty(prRange, range());
    }

    private DriverEntityValueRange range() => new DriverEntityValueRange(Convert.ToDouble(minimum), Convert.ToDouble(maximum), Convert.ToDouble(step));

    /// <summary>
    /// With range 0..100, for example, 150 becomes 100 and -5 becomes 0, while values in range pass
    /// unchanged.
    /// </summary>
    private T clamp(T value) => value.CompareTo(minimum) < 0 ? minimum : value.CompareTo(maximum) > 0 ? maximum : value;

    /// <summary>With hasSave, adds the value as a configuration item starting at the given value.</summary>
    public void establishAttributes(T value)
    {
        if (!hasSave) { return; }
        // Convert.ToInt64 rounds fractional values to the nearest whole number, with halves to
        // even, so the item holds e.g. 2 for 2.5.
        getOwner().Configuration.addNumber(Id, Label, Units, Convert.ToInt64(value), Convert.ToInt64(minimum), Convert.ToInt64(maximum), false, false);
    }

    public override void retrieveAttributes()
    {
        // The stored value is converted back to T and clamped but not published here; initializeUI
        // publishes it.
        if (hasSave && getOwner().Configuration.has(Id)) { Value = clamp((T)Convert.ChangeType(getOwner().Configuration.getLong(Id), typeof(T))); }
    }

    public override void establishProperties()
    {
        base.establishProperties();
        addProperty<T>(prValue, prRange);
        addProperty<DriverEntityValueRange>(prRange).Value = range();
        addProperty<string>(prLabel);
    }

    public override void establishActions() =>
        addSequenceAction<T>(caSet, hasSequence ? friendlyName(getType(), Label) : null, "value", set, null, prRange);

    private void set(T value)
    {
        onConsole?.Invoke($"{Id} set to {value} [{Label}], active={isActive}.");
        // While inactive the host's value is dropped; otherwise listeners receive the clamped
        // value, not the raw one.
        if (!isActive) { return; }
        setValue(value);
        onValueChanged?.Invoke(Value);
    }

    public override void initializeUI()
    {
        base.initializeUI();
        setProperty(prLabel, Label);
        setValue(Value);
    }

    public void setValue(T value)
    {
        Value = clamp(value);
        setProperty(prValue, Value);
    }

    public override string createUI(int indent = 12)
    {
        // Inside a group the slider is indented three more than the group markers.
        var slider = uiControl(useGroup ? indent + 3 : indent, "slider", ("label", prLabel), ("value", prValue), ("range", prRange), ("format", Format), ("action", caSet));
        return useGroup ? CPLLCSDKUIX.uiControlGroupBegin(indent) + slider + CPLLCSDKUIX.uiControlGroupEnd(indent) : slider;
    }
}
