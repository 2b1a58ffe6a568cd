/*
 * Publishes a value property tied to a range property, plus a fixed number of text-line
 * properties, and emits a radialGauge control bound to them. The range is fixed at construction
 * and set once when properties are established.
 */
namespace SOLNOTEC.SDK.Extension;

using Crestron.DeviceDrivers.EntityModel.Data;

/// <summary>A round gauge showing a value in a fixed range, with lines of text inside.</summary>
public class CPLLCSDKExtensionUIRadialGauge<T> : CPLLCSDKExtensionUIBase where T : struct
{
    private readonly T minimum;
    private readonly T maximum;
    private readonly int lines;

    public CPLLCSDKExtensionUIRadialGauge(ICPLLCOwner owner, string item, int id, T minimum, T maximum, int lines) : base(owner, owner?.Settings, item, id)
    {
        Prefix = "gauge";
        this.minimum = minimum;
        this.maximum = maximum;
        this.lines = lines;
    }

    protected string prValue => Id + "Value";
    protected string prRange => Id + "Range";
    protected string prLine(int index) => Id + "Line" + (index + 1);

    public override void establishProperties()
    {
        base.establishProperties();
        // The bounds are converted to double and the step is fixed at 1.
        addProperty<DriverEntityValueRange>(prRange).Value = new DriverEntityValueRange(Convert.ToDouble(minimum), Convert.ToDouble(maximum), 1);
        addProperty<T>(prValue, prRange);
        for (int i = 0; i < lines; i++) { addProperty<string>(prLine(i)); }
    }

    public void setValue(T value) => setProperty(prValue, value);

    /// <summary>Sets the lines in order; lines beyond the gauge's count are not shown.</summary>
    public void setLines(params string[] texts)
    {
        // Only min(lines, texts.Length) lines are written, so extra texts are ignored. Lines
        // beyond the texts given keep their previous text; e.g. with 3 lines, setLines("a")
        // changes only Line1.
        for (int i = 0; i < Math.Min(lines, texts.Length); i++) { setProperty(prLine(i), texts[i]); }
    }

    /// <summary>
    /// Line entries follow value and range in order; e.g. with lines = 2 they are line1 → IdLine1
    /// and line2 → IdLine2.
    /// </summary>
    public override string createUI(int indent = 12) =>
        uiControl(indent, "radialGauge", new (string, object)[] { ("value", prValue), ("range", prRange) }.Concat(Enumerable.Range(0, lines).Select(i => ("line" + (i + 1), (object)prLine(i)))).ToArray());
}
