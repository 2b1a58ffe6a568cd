/*
 * Holds one device value with its min, max and step.
 */
namespace SOLNOTEC.BaseClass;

/// <summary>A device value with its limits and step.</summary>
public class SOLNOTECRange
{
    /// <summary>
    /// The defaults give 0..0, step 1, value 0. Nothing checks that min is at most max or that
    /// value lies between them.
    /// </summary>
    public SOLNOTECRange(double min = 0, double max = 0, double step = 1, double value = 0)
    {
        this.min = min;
        this.max = max;
        this.step = step;
        this.value = value;
    }

    public double min { get; set; }
    public double max { get; set; }
    public double step { get; set; }
    public double value { get; set; }

    /// <summary>
    /// Formats in the current culture. For example, (0, 100, 5, 50) gives "0..100 step 5 = 50".
    /// </summary>
    public override string ToString() => $"{min}..{max} step {step} = {value}";
}
