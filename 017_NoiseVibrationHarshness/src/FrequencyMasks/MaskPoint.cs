/*
 * Immutable pairing of a frequency with the mask limit at that frequency, offering deconstruction
 * and a short bracketed text form.
 */
using System.Text;

namespace NoiseVibrationHarshness.FrequencyMasks;

public readonly record struct MaskPoint
{
    public MaskPoint(double FrequencyValue, double LimitYValue)
    {
        this.FrequencyValue = FrequencyValue;
        this.LimitYValue = LimitYValue;
    }

    public double FrequencyValue { get; init; }
    public double LimitYValue { get; init; }

    /// <summary>
    /// Allows tuple-style unpacking, for example var (frequency, limit) = point.
    /// </summary>
    public void Deconstruct(out double FrequencyValue, out double LimitYValue)
    {
        FrequencyValue = this.FrequencyValue;
        LimitYValue = this.LimitYValue;
    }

    /// <summary>
    /// Produces text such as [100, 2.5] from a builder sized for 40 characters; doubles are
    /// appended using the current culture, so the decimal separator can change with locale.
    /// </summary>
    public override string ToString() =>
        new StringBuilder(0x28)
            .Append(@"[")
            .Append(FrequencyValue)
            .Append(@", ")
            .Append(LimitYValue)
            .Append(@"]")
            .ToString();
}
