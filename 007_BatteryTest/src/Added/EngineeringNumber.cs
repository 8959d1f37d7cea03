using System;
using System.Globalization;

namespace Velbebex.Common
{
    /// <summary>
    /// A unit that a number is shown in, with or without an SI prefix (m, k, ...).
    /// </summary>
    internal sealed class EngineeringUnit
    {
        public static readonly EngineeringUnit Volts = new EngineeringUnit("V", "Volts", true);

        public static readonly EngineeringUnit Amps = new EngineeringUnit("A", "Amps", true);

        public static readonly EngineeringUnit Ohms = new EngineeringUnit("\u03A9", "Ohms", true);

        public EngineeringUnit(string symbol, string name, bool usesPrefixes)
        {
            Symbol = symbol;
            Name = name;
            UsesPrefixes = usesPrefixes;
        }

        public string Symbol { get; }

        public string Name { get; }

        public bool UsesPrefixes { get; }
    }

    /// <summary>
    /// A value in engineering notation: scaled to an SI prefix whose exponent is a multiple of three
    /// (12.6 V, 2.10 m&#937;, 350 A) when its unit takes prefixes.
    /// </summary>
    internal readonly struct EngineeringNumber
    {
        private static readonly string[] Prefixes = { "p", "n", "\u00B5", "m", string.Empty, "k", "M", "G" };

        private const int NoPrefix = 4;

        public EngineeringNumber(float value, EngineeringUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public float Value { get; }

        public EngineeringUnit Unit { get; }

        /// <summary>The value with <paramref name="decimals"/> decimal places, its prefix and its unit.</summary>
        public string ToString(int decimals)
        {
            double mantissa = Value;
            int prefix = NoPrefix;
            if (Unit.UsesPrefixes && mantissa != 0 && !double.IsNaN(mantissa) && !double.IsInfinity(mantissa))
            {
                int thousands = (int)Math.Floor(Math.Log10(Math.Abs(mantissa)) / 3);
                prefix = Math.Max(0, Math.Min(Prefixes.Length - 1, NoPrefix + thousands));
                mantissa /= Math.Pow(1000, prefix - NoPrefix);
            }

            return mantissa.ToString("F" + Math.Max(0, decimals), CultureInfo.CurrentCulture) + " " + Prefixes[prefix] + Unit.Symbol;
        }

        public override string ToString() => ToString(2);
    }
}
