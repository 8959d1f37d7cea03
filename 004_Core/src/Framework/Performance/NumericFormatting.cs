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

            var magnitude = (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;
            var decimals = significantFigures - magnitude;
            if (decimals >= 0)
            {
                return Math.Round(value, Math.Min(decimals, 15)).ToString("F" + Math.Min(decimals, 15), CultureInfo.CurrentCulture);
            }

            var scale = Math.Pow(10, -decimals);
            return (Math.Round(value / scale) * scale).ToString("F0", CultureInfo.CurrentCulture);
        }
    }
}
