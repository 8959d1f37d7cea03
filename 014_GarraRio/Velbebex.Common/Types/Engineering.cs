/*
 * Measured values with SI-prefixed display, plus the services around them: parsing typed text,
 * formatting by significant figures or decimal places, 1-2-5 stepping and zoom-slider mapping.
 * EngineeringNumber is the hub. Its PrefixOf picks a power of a thousand from the value's
 * magnitude, and ToString, both formatters and the extension methods scale through it, so they
 * agree on each value's prefix. EngineeringParser goes the other way, turning prefix letters into
 * factors through MultiplierOf. OneTwoFiveScaler maps values to fractional step indices and back,
 * and both the zoom slider and Return125Index build on it. The formatters take their precision as
 * a Func that they read anew on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Velbebex.Common.Types.Engineering
{
    /// <summary>A unit of measure of an <see cref="EngineeringNumber" />, by its symbol.</summary>
    public sealed class EngineeringUnit : IEquatable<EngineeringUnit>
    {
        /// <summary>
        /// None has an empty symbol. A null symbol passed to the constructor also becomes empty, so
        /// Symbol is never null.
        /// </summary>
        public static readonly EngineeringUnit None = new EngineeringUnit(string.Empty);
        public static readonly EngineeringUnit Seconds = new EngineeringUnit("s");
        public static readonly EngineeringUnit Volts = new EngineeringUnit("V");
        public static readonly EngineeringUnit Amps = new EngineeringUnit("A");
        public static readonly EngineeringUnit Hertz = new EngineeringUnit("Hz");
        /// <summary>
        /// Symbols compare case-sensitively, so Samples ("S") and Seconds ("s") are distinct units.
        /// </summary>
        public static readonly EngineeringUnit Samples = new EngineeringUnit("S");
        public static readonly EngineeringUnit SamplesPerSecond = new EngineeringUnit("S/s");
        public static readonly EngineeringUnit Percent = new EngineeringUnit("%");
        public static readonly EngineeringUnit Decibels = new EngineeringUnit("dB");
        public static readonly EngineeringUnit Degrees = new EngineeringUnit("°");
        public static readonly EngineeringUnit Ohms = new EngineeringUnit("Ω");
        public static readonly EngineeringUnit Watts = new EngineeringUnit("W");
        public static readonly EngineeringUnit Bits = new EngineeringUnit("bits");

        public EngineeringUnit(string symbol)
        {
            Symbol = symbol ?? string.Empty;
        }

        public string Symbol { get; }

        /// <summary>Units whose values take no SI prefix (percent, decibels, degrees).</summary>
        public bool HasPrefix => this != Percent && this != Decibels && this != Degrees;

        /// <summary>
        /// Identity rests on Symbol alone, so a new unit with symbol "%" equals Percent and, like
        /// it, has HasPrefix false. Only the Percent, Decibels and Degrees symbols turn prefixes
        /// off.
        /// </summary>
        public bool Equals(EngineeringUnit other) => other is not null && Symbol == other.Symbol;

        public override bool Equals(object obj) => Equals(obj as EngineeringUnit);

        public override int GetHashCode() => Symbol.GetHashCode();

        /// <summary>
        /// Two nulls are equal, and a null on only one side is unequal.
        /// </summary>
        public static bool operator ==(EngineeringUnit left, EngineeringUnit right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(EngineeringUnit left, EngineeringUnit right) => !(left == right);

        public override string ToString() => Symbol;
    }

    /// <summary>The SI prefixes, by the power of a thousand they stand for.</summary>
    public enum EngineeringMagnitude
    {
        /// <summary>
        /// Each member's value is its power of a thousand, which is how EngineeringMagnitude is
        /// read off PrefixOf's exponent divided by 3.
        /// </summary>
        Femto = -5,
        Pico = -4,
        Nano = -3,
        Micro = -2,
        Milli = -1,
        Unit = 0,
        Kilo = 1,
        Mega = 2,
        Giga = 3,
        Tera = 4
    }

    /// <summary>A value with its unit, shown with an SI prefix (1.5 ms, 20 mV, 1 MS/s).</summary>
    public sealed class EngineeringNumber : IEquatable<EngineeringNumber>, IComparable<EngineeringNumber>
    {
        /// <summary>
        /// The table runs from the largest exponent to the smallest. PrefixOf relies on this order
        /// when it takes the first entry not above the value's exponent.
        /// </summary>
        private static readonly (int Exponent, string Prefix)[] Prefixes =
        {
            (12, "T"), (9, "G"), (6, "M"), (3, "k"), (0, ""), (-3, "m"), (-6, "µ"), (-9, "n"), (-12, "p"), (-15, "f")
        };

        public EngineeringNumber(float value, EngineeringUnit unit)
        {
            Value = value;
            Unit = unit ?? EngineeringUnit.None;
        }

        /// <summary>
        /// The double is narrowed to float, so digits beyond float precision are lost, and values
        /// outside the float range become infinity.
        /// </summary>
        public EngineeringNumber(double value, EngineeringUnit unit)
            : this((float)value, unit)
        {
        }

        public float Value { get; }

        public EngineeringUnit Unit { get; }

        /// <summary>The SI prefix the value is shown with.</summary>
        public EngineeringMagnitude EngineeringMagnitude => (EngineeringMagnitude)(PrefixOf(Value, Unit).Exponent / 3);

        /// <summary>The exponent (a multiple of 3) and prefix that show the value with 1 to 3 whole digits.</summary>
        public static (int Exponent, string Prefix) PrefixOf(double value, EngineeringUnit unit)
        {
            // Zero, NaN, infinities and the three prefix-less units show unscaled. A null unit
            // still takes a prefix.
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value) || unit is { HasPrefix: false })
                return (0, string.Empty);

            // Example: 0.0015 gives log10 ≈ -2.82, then /3 ≈ -0.94, floor -1, times 3 is -3, so
            // the prefix is m and the value shows as 1.5.
            var exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3) * 3;
            var found = Prefixes.FirstOrDefault(p => p.Exponent <= exponent);
            // Above 1e15 the first match is T, so 1.5e15 shows as 1500 T. Below 1e-15 nothing
            // matches, the default tuple has a null Prefix, and f is used instead.
            return found.Prefix == null ? Prefixes[Prefixes.Length - 1] : found;
        }

        public static double MultiplierOf(string prefix)
        {
            var found = Prefixes.FirstOrDefault(p => p.Prefix == prefix);
            // The empty prefix matches the unit entry and gives 1, unknown letters also give 1,
            // and "u" reads as micro, 1e-6.
            return found.Prefix == null ? (prefix == "u" ? 1e-6 : 1.0) : Math.Pow(10, found.Exponent);
        }

        /// <summary>
        ///     The value with <paramref name="decimalPlaces" /> decimals after scaling to its prefix, with the
        ///     prefixed unit when <paramref name="includeUnits" />; trailing zeros are dropped unless
        ///     <paramref name="zeroPad" />.
        /// </summary>
        public string ToString(int decimalPlaces, bool includeUnits, bool zeroPad)
        {
            // NaN and the infinities return fixed text before any scaling, whatever the flags.
            if (float.IsNaN(Value))
                return "---";
            if (float.IsInfinity(Value))
                return Value > 0 ? "∞" : "-∞";

            var (exponent, prefix) = PrefixOf(Value, Unit);
            var scaled = Value / Math.Pow(10, exponent);
            var places = Math.Max(0, decimalPlaces);
            // zeroPad selects the "F" format with exactly that many decimals. Otherwise "0.##…"
            // keeps up to that many and drops trailing zeros. The current culture sets the decimal
            // separator. Example: 0.0015 s at 3 places gives 1.500 ms padded and 1.5 ms unpadded.
            var text = scaled.ToString(zeroPad ? "F" + places.ToString(CultureInfo.InvariantCulture) : "0." + new string('#', places), CultureInfo.CurrentCulture);
            // The space and prefixed unit are added only when there is something to show, so a
            // unit-less value at unit scale prints as the bare number.
            return includeUnits && (prefix.Length > 0 || Unit.Symbol.Length > 0) ? $"{text} {prefix}{Unit.Symbol}" : text;
        }

        public override string ToString() => ToString(3, true, false);

        /// <summary>
        /// Value.Equals treats NaN as equal to NaN. Units compare by symbol.
        /// </summary>
        public bool Equals(EngineeringNumber other) => other is not null && Value.Equals(other.Value) && Unit == other.Unit;

        public override bool Equals(object obj) => Equals(obj as EngineeringNumber);

        public override int GetHashCode() => HashCode.Combine(Value, Unit);

        /// <summary>
        /// Ordering compares Value only, ignoring units, so 1 V sorts before 2 A. A null other
        /// sorts first.
        /// </summary>
        public int CompareTo(EngineeringNumber other) => other is null ? 1 : Value.CompareTo(other.Value);
    }

    /// <summary>A span of values from <see cref="Min" /> to <see cref="Max" />.</summary>
    public interface IRange<T>
    {
        T Min { get; }

        T Max { get; }

        /// <summary>The smallest step or magnitude that the range allows (null when any).</summary>
        T SmallestAbsolute { get; }
    }
}

namespace Velbebex.Common.Types.Ranges
{
    using Velbebex.Common.Types.Engineering;

    public class Range<T> : IRange<T>
    {
        /// <summary>
        /// smallestAbsolute defaults to default(T), which is null for reference types such as
        /// EngineeringNumber.
        /// </summary>
        public Range(T min, T max, T smallestAbsolute = default)
        {
            Min = min;
            Max = max;
            SmallestAbsolute = smallestAbsolute;
        }

        public T Min { get; }

        public T Max { get; }

        public T SmallestAbsolute { get; }

        public override string ToString() => $"{Min} .. {Max}";
    }
}

namespace Velbebex.Services.Engineering
{
    using Velbebex.Common.Types.Engineering;

    /// <summary>Reads numbers typed by the user: "1.5m", "20 mV", "1e-3", with the unit optional.</summary>
    public static class EngineeringParser
    {
        /// <summary>
        /// Group 1 is the number: an optional sign, at most one '.' or ',' and an optional
        /// exponent. Group 2 is at most one case-sensitive prefix letter (M is mega, m is milli).
        /// Group 3 is the rest, trimmed. The prefix group is greedy, so in "20 mV" the prefix is m
        /// and the symbol is V.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^\s*([-+]?[0-9]*[.,]?[0-9]+(?:[eE][-+]?[0-9]+)?)\s*([TGMkmuµnpf]?)\s*(.*?)\s*$");

        public static bool TryParseString(string text, EngineeringUnit unit, out EngineeringNumber number)
        {
            number = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var match = Pattern.Match(text);
            if (!match.Success)
                return false;

            // Commas become dots and parsing is invariant, so "1,5" and "1.5" both read as 1.5 in
            // any culture. Only one separator is allowed, so "1,000" reads as 1.
            var digits = match.Groups[1].Value.Replace(',', '.');
            if (!double.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return false;

            var prefix = match.Groups[2].Value;
            var symbol = match.Groups[3].Value;
            // The symbol is checked only when both the text and the unit carry one. Otherwise any
            // trailing symbol is accepted, so "5 xyz" with EngineeringUnit.None parses as 5.
            if (symbol.Length > 0 && unit != null && unit.Symbol.Length > 0 && symbol != unit.Symbol)
            {
                // "m" alone after a number of a unit "m…" is the prefix; anything else must be the unit
                if (prefix.Length == 0 && symbol.Length > 1 && symbol.Substring(1) == unit.Symbol && "TGMkmuµnpf".Contains(symbol[0]))
                {
                    prefix = symbol.Substring(0, 1);
                }
                else
                    return false;
            }

            // Example: "20 mV" with Volts gives 20 × 1e-3 = 0.02 V, and "1.5u" gives 1.5e-6. A
            // null unit becomes None.
            number = new EngineeringNumber(value * EngineeringNumber.MultiplierOf(prefix), unit ?? EngineeringUnit.None);
            return true;
        }
    }

    /// <summary>Steps of 1, 2 and 5 per decade, and their indices (index 0 is 1, 1 is 2, 2 is 5, 3 is 10 …).</summary>
    public static class OneTwoFiveScaler
    {
        /// <summary>
        /// There are three steps per decade, so index 3k + i stands for Steps[i] × 10^k.
        /// </summary>
        private static readonly double[] Steps = { 1, 2, 5 };

        public static double ScaleIndexToValue(double index)
        {
            var whole = (int)Math.Floor(index);
            // Floor keeps negative indices right: index -1 gives decade -1 and step 2, that is
            // 0.5.
            var decade = Math.Floor(whole / 3.0);
            var step = whole - (int)decade * 3;
            var next = step == 2 ? 10 : Steps[step + 1];
            var fraction = index - whole;
            // Between steps the value moves linearly. Index 4.5 gives decade 1, step 1 (2) and
            // next 5, so 10 × (2 + 3 × 0.5) = 35.
            return Math.Pow(10, decade) * (Steps[step] + (next - Steps[step]) * fraction);
        }

        public static double ScaleValueToIndex(double value)
        {
            // Zero and negative values have no logarithm and map to index 0, the position of 1.
            if (value <= 0)
                return 0;

            var decade = Math.Floor(Math.Log10(value));
            var mantissa = value / Math.Pow(10, decade);
            var step = mantissa >= 5 ? 2 : mantissa >= 2 ? 1 : 0;
            var next = step == 2 ? 10 : Steps[step + 1];
            // This inverts ScaleIndexToValue. 35 has decade 1, mantissa 3.5 and step 1, giving 3 +
            // 1 + 1.5/3 = 4.5.
            return decade * 3 + step + (mantissa - Steps[step]) / (next - Steps[step]);
        }
    }
}

namespace Velbebex.Services.Engineering.NumberFormat
{
    using Velbebex.Common.Types.Engineering;

    /// <summary>Shows numbers with a number of significant figures.</summary>
    public interface INumberFormatSignificantFigures
    {
        string GetFormattedTextBoxString(EngineeringNumber number);

        float GetFormattedValue(EngineeringNumber number);
    }

    /// <summary>Shows numbers with a number of decimal places after the SI prefix.</summary>
    public interface INumberFormatSiDecimalPlaces
    {
        /// <summary>The number of decimal places, as the calculator asks for it.</summary>
        Func<int> PrecisionDefinitionFunc { get; }

        string GetFormattedCalculatorValueAndUnit(EngineeringNumber number);

        float GetFormattedValue(EngineeringNumber number);
    }

    public sealed class NumberFormatSignificantFigures : INumberFormatSignificantFigures
    {
        /// <summary>
        /// The delegate is read on every call, so a changed setting applies without rebuilding the
        /// formatter.
        /// </summary>
        private readonly Func<int> digits;
        private readonly string precisionLabel;

        private NumberFormatSignificantFigures(Func<int> digits, string precisionLabel)
        {
            this.digits = digits;
            this.precisionLabel = precisionLabel;
        }

        public static INumberFormatSignificantFigures CreateSignificantFigures(Func<int> digits, string precisionLabel) => new NumberFormatSignificantFigures(digits, precisionLabel);

        public float GetFormattedValue(EngineeringNumber number)
        {
            // Null returns 0. Zero, NaN and infinities come back unchanged, because they have no
            // logarithm.
            if (number == null || number.Value == 0 || float.IsNaN(number.Value) || float.IsInfinity(number.Value))
                return number?.Value ?? 0f;

            // magnitude counts the digits before the decimal point: 1234.5 gives 4 and 0.0123
            // gives -1.
            var magnitude = Math.Floor(Math.Log10(Math.Abs(number.Value))) + 1;
            var scale = Math.Pow(10, Math.Max(1, digits()) - magnitude);
            // Example at 3 figures: 1234.5 scales by 0.1 to 123.45, rounds to 123 and returns
            // 1230. A count below 1 is raised to 1, and Math.Round sends halves to even.
            return (float)(Math.Round(number.Value * scale) / scale);
        }

        public string GetFormattedTextBoxString(EngineeringNumber number)
        {
            if (number == null)
                return precisionLabel ?? string.Empty;

            var rounded = new EngineeringNumber(GetFormattedValue(number), number.Unit);
            var (exponent, _) = EngineeringNumber.PrefixOf(rounded.Value, rounded.Unit);
            // The decimals are whatever the figure count leaves after the whole digits of the
            // prefixed value. At 3 figures, 0.0123 s is 12.3 ms, with two whole digits, so one
            // decimal.
            var wholeDigits = rounded.Value == 0 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(rounded.Value / Math.Pow(10, exponent)))) + 1;
            // Without padding, trailing zeros drop, so 1.2 ms at 3 figures shows as "1.2 ms".
            return rounded.ToString(Math.Max(0, digits() - wholeDigits), true, false);
        }
    }

    public sealed class NumberFormatSiDecimalPlaces : INumberFormatSiDecimalPlaces
    {
        private readonly Func<int> decimalPlaces;
        private readonly string precisionLabel;

        private NumberFormatSiDecimalPlaces(Func<int> decimalPlaces, string precisionLabel)
        {
            this.decimalPlaces = decimalPlaces;
            this.precisionLabel = precisionLabel;
        }

        public static INumberFormatSiDecimalPlaces CreateSiDecimalPlaces(Func<int> decimalPlaces, string precisionLabel) => new NumberFormatSiDecimalPlaces(decimalPlaces, precisionLabel);

        /// <summary>
        /// This exposes the same delegate the formatter reads, so callers see the live precision.
        /// </summary>
        public Func<int> PrecisionDefinitionFunc => decimalPlaces;

        public float GetFormattedValue(EngineeringNumber number)
        {
            if (number == null)
                return 0f;

            var (exponent, _) = EngineeringNumber.PrefixOf(number.Value, number.Unit);
            var scale = Math.Pow(10, exponent);
            // Rounding happens in prefixed units before scaling back. At 2 places, 0.0123456 s
            // becomes 12.3456, rounds to 12.35 and returns as 0.01235.
            return (float)(Math.Round(number.Value / scale, Math.Max(0, decimalPlaces())) * scale);
        }

        public string GetFormattedCalculatorValueAndUnit(EngineeringNumber number)
        {
            // The output is zero-padded, so each value shows the full count of decimals: 0.0123 s
            // at 2 places gives "12.30 ms".
            return number == null ? precisionLabel ?? string.Empty : number.ToString(decimalPlaces(), true, true);
        }
    }
}

namespace Velbebex.Helpers.Extensions.Engineering
{
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Common.Types.Ranges;

    /// <summary>The texts of engineering numbers and ranges as the views show them.</summary>
    public static class EngineeringNumberExtensions
    {
        public static string ToResourceString(this EngineeringNumber number, int decimalPlaces = 2)
        {
            // Null gives an empty string. The default is 2 decimals, with trailing zeros dropped.
            return number?.ToString(decimalPlaces, true, false) ?? string.Empty;
        }

        /// <summary>The number with its prefix but without its unit ("500 m" of 500 ms).</summary>
        public static string GetValueString(this EngineeringNumber number, int decimalPlaces)
        {
            // With includeUnits false, ToString returns only the number scaled to its prefix, so
            // 0.5 s gives "500", and the prefix must come from GetUnitResourceString.
            return number?.ToString(decimalPlaces, false, false) ?? string.Empty;
        }

        /// <summary>About <paramref name="significantFigures" /> significant figures, prefixed "~" when rounded.</summary>
        public static string ToApproximateResourceString(this EngineeringNumber number, int significantFigures)
        {
            if (number == null)
                return string.Empty;

            // The lambda captures significantFigures, so the formatter's delegate always returns
            // it.
            var format = Velbebex.Services.Engineering.NumberFormat.NumberFormatSignificantFigures.CreateSignificantFigures(() => significantFigures, string.Empty);
            var rounded = format.GetFormattedValue(number);
            var text = format.GetFormattedTextBoxString(number);
            // A tilde appears when rounding changed the float. At 3 figures, 1234.5 rounds to 1230
            // and reads "~1.23 k".
            return rounded.Equals(number.Value) ? text : "~" + text;
        }

        /// <summary>The prefixed unit of the number ("ms", "µs" …), the title of its magnitude.</summary>
        public static string GetUnitResourceString(this EngineeringNumber number)
        {
            if (number == null)
                return string.Empty;
            var (_, prefix) = EngineeringNumber.PrefixOf(number.Value, number.Unit);
            // Zero, NaN and prefix-less units give the bare symbol; 0.0015 s gives "ms".
            return prefix + number.Unit.Symbol;
        }

        /// <summary>
        ///     The place of the first number in its row of 1-2-5 steps of its magnitude (1 is 0, 2 is 1, 5 is 2,
        ///     10 is 3 …), so that rows of several magnitudes line up.
        /// </summary>
        public static int Return125Index(this System.Collections.Generic.IList<EngineeringNumber> numbers)
        {
            // Only the first number counts. A null list, an empty list or a null first entry gives
            // 0.
            if (numbers == null || numbers.Count == 0 || numbers[0] == null)
                return 0;
            var (exponent, _) = EngineeringNumber.PrefixOf(numbers[0].Value, numbers[0].Unit);
            var mantissa = numbers[0].Value / Math.Pow(10, exponent);
            // For values within the prefix table, the scaled mantissa lies from 1 to below 1000,
            // so the index runs from 0 to 8: 20 mV has mantissa 20 and index 4, and 500 gives 8.
            // Rounding absorbs float noise such as 20.0000003.
            return (int)Math.Round(Velbebex.Services.Engineering.OneTwoFiveScaler.ScaleValueToIndex(mantissa));
        }

        public static string ToResourceString(this IRange<EngineeringNumber> range, int decimalPlaces, bool showUnit = true)
        {
            // This returns null rather than an empty string when the range or either end is
            // missing.
            if (range?.Min == null || range.Max == null)
                return null;

            // Each end picks its own prefix, so 0.0005 s to 0.002 s reads "500 µs to 2 ms".
            return $"{range.Min.ToString(decimalPlaces, showUnit, false)} to {range.Max.ToString(decimalPlaces, showUnit, false)}";
        }
    }
}

namespace Velbebex.Services.Converters
{
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Services.Engineering;

    /// <summary>Maps a zoom factor to the position of the zoom slider (1-2-5 steps) and back.</summary>
    public static class ZoomSliderConverter
    {
        public static double ConvertUp(EngineeringNumber zoom)
        {
            // Null and zooms below 1 map to 0, the slider's bottom, which stands for zoom 1. Zoom
            // 20 maps to 4.
            return zoom == null || zoom.Value < 1 ? 0.0 : OneTwoFiveScaler.ScaleValueToIndex(zoom.Value);
        }

        public static EngineeringNumber ConvertBack(double position)
        {
            // Negative positions clamp to 0, so the result is never below 1. Fractional positions
            // interpolate: 2.5 gives 7.5.
            return new EngineeringNumber(OneTwoFiveScaler.ScaleIndexToValue(Math.Max(0, position)), EngineeringUnit.None);
        }
    }
}
