/*
 * Extension helpers that choose a UnitFormat from the kind of the unit's base and use it to render
 * a value, the difference of two values, or a multiple. Each format is built from two lambdas, one
 * returning a rounded number and one returning the display string. GetFormat checks decibel bases
 * first, then order bases, then rpm, cpm, percentage and SI acceleration bases, and falls back to
 * three significant figures with an SI prefix.
 */
namespace MelnoZa.Common;

using Velbebex.Automotive.DSP;
using static Velbebex.Automotive.DSP.Order;
using BrivaVik.Units;

using static Velbebex.Interfaces.Formatting.NumericFormatting;

public static class NumericFormatter
{
    public static string FormatValue(this Unit value)
    {
        return GetFormat(value.Base).FormattedString(value);
    }

    public static string DifferenceString(Unit value1, Unit value2)
    {
        if (value1.Base != value2.Base)
        {
            // Units with different bases are rejected before any formatting takes place.
            throw new ArgumentException(@"Units must be of the same base", nameof(value2));
        }

        return GetFormat(value1.Base).FormatDifference(value1, value2);
    }

    public static string MultipleString(Unit value, int multiple)
    {
        return GetFormat(value.Base).FormatMultiple(value, multiple);
    }

    /// <summary>
    /// Scales the value by the prefix's InvScale, rounds it to the given number of digits, then
    /// scales it back; with no prefix the value is left unrounded and the symbol follows the number
    /// with no space.
    /// </summary>
    private static UnitFormat SigFig(int digits) => new UnitFormat(value =>
    {
        var siPrefix = SIUnit.GetPrefix(value.Value);
        if (siPrefix == null)
        {
            return value.Value;
        }

        return ValueToSignificantFigures(value.Value * siPrefix.InvScale, digits) / siPrefix.InvScale;
    }, value =>
    {
        var siPrefix = SIUnit.GetPrefix(value.Value);
        if (siPrefix == null)
        {
            return $"{FormatSignificantFigures(value.Value, digits)}{value.Base.Symbol}";
        }

        return $"{FormatSignificantFigures(value.Value * siPrefix.InvScale, digits)} {siPrefix.ShortPrefix}{value.Base.Symbol}";
    });

    private static UnitFormat GetSignificantNumberFormat(int digits) => new(value => ValueToSignificantFigures(value.Value, digits), value =>
        $"{FormatSignificantFigures(value.Value, digits)} {value.Base.Symbol}");

    private static UnitFormat DecimalPlaces(int decimalPlaces) => new(value => ValueToDecimalPlaces(value.Value, decimalPlaces), value => $"{FormatDecimalPlaces(value.Value, decimalPlaces)} {value.Base.Symbol}");

    private static UnitFormat GetFormat(UnitBase value)
    {
        // The decibel checks come before the switch, so these bases always get one decimal place
        // whatever else they match.
        if (value.IsSoundPressure() || value is GForceDecibelBase)
        {
            return DecimalPlaces(1);
        }

        if (value is OrderBase)
        {
            return DecimalPlaces(0);
        }

        return value switch
        {
            FrequencyRpm or FrequencyCpm => DecimalPlaces(0),
            PercentageBase => new UnitFormat(value => ValueToDecimalPlaces(value.Value * 100, 0), value => FormatDecimalPlaces(value.Value * 100, 0) + value.Base.Symbol),
            SiAccelerationBase => GetSignificantNumberFormat(3),
            _ => SigFig(3),
        };
    }
}
