/*
 * Rounds numbers to significant figures or to decimal places and formats them with the current
 * culture. Zero, NaN, infinities and a figure count of zero or less skip the rounding, since no
 * magnitude can be taken from them.
 */
using System;
using System.Globalization;

namespace Velbebex.Interfaces.Formatting
{
    /// <summary>
    /// Formats numbers for display.
    /// </summary>
    public static class NumericFormatting
    {
        /// <summary>Formats <paramref name="value"/> with <paramref name="significantFigures"/> significant figures (0: as many as it needs).</summary>
        public static string FormatSignificantFigures(double value, int significantFigures)
        {
            if (significantFigures <= 0 || value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString("G", CultureInfo.CurrentCulture);
            }

            // Gives the number of digits before the decimal point: 1234.5 gives 4, and 0.012345
            // gives −1.
            var magnitude = (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;
            var decimals = significantFigures - magnitude;
            if (decimals >= 0)
            {
                // Math.Round accepts at most 15 digits, hence the cap. For 0.012345 with 2
                // figures, decimals is 3 and the result is "0.012".
                return Math.Round(value, Math.Min(decimals, 15)).ToString("F" + Math.Min(decimals, 15), CultureInfo.CurrentCulture);
            }

            var scale = Math.Pow(10, -decimals);
            // For 1234.5 with 3 figures, decimals is −1 and scale is 10, so 123.45 rounds to 123
            // and the result is "1230".
            return (Math.Round(value / scale) * scale).ToString("F0", CultureInfo.CurrentCulture);
        }

        /// <summary>Rounds <paramref name="value"/> to <paramref name="significantFigures"/> significant figures (0: unchanged).</summary>
        public static double ValueToSignificantFigures(double value, int significantFigures)
        {
            if (significantFigures <= 0 || value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }

            // For 1234.5 with 3 figures, scale is 10^(3 − 3 − 1) = 0.1, so Math.Round(123.45) =
            // 123 and 123 / 0.1 = 1230.
            var scale = Math.Pow(10, significantFigures - (int)Math.Floor(Math.Log10(Math.Abs(value))) - 1);
            return Math.Round(value * scale) / scale;
        }

        /// <summary>Rounds <paramref name="value"/> to <paramref name="decimalPlaces"/> decimal places.</summary>
        public static double ValueToDecimalPlaces(double value, int decimalPlaces)
        {
            // Negative places are clamped to 0 and large ones to 15, the range Math.Round accepts.
            return double.IsNaN(value) || double.IsInfinity(value) ? value : Math.Round(value, Math.Min(Math.Max(decimalPlaces, 0), 15));
        }

        /// <summary>Formats <paramref name="value"/> with <paramref name="decimalPlaces"/> decimal places.</summary>
        public static string FormatDecimalPlaces(double value, int decimalPlaces)
        {
            // The format uses the same clamp, so the digits shown match the rounding.
            return ValueToDecimalPlaces(value, decimalPlaces).ToString("F" + Math.Min(Math.Max(decimalPlaces, 0), 15), CultureInfo.CurrentCulture);
        }
    }
}
