/*
 * Immutable temperature value stored as one double in kelvin, with Celsius and Fahrenheit derived
 * on read. The public factories reject values failing the IsNaN check or infinite, then convert to
 * kelvin. The private constructor and the + and - operators build values without that check.
 * Equality, ordering and hashing all use the kelvin double, and the operators delegate to Equals
 * and CompareTo.
 */
using System;
using System.Numerics;

namespace Velbebex.Numerics
{
    public readonly struct Temperature : IComparable, IComparable<Temperature>, IEquatable<Temperature>, IEqualityOperators<Temperature, Temperature, bool>, IAdditionOperators<Temperature, Temperature, Temperature>, ISubtractionOperators<Temperature, Temperature, Temperature>, IMinMaxValue<Temperature>, IComparisonOperators<Temperature, Temperature, bool>
    {
        /// <summary>
        /// MinValue is 0 K and MaxValue is double.MaxValue kelvin; the factories do not check input
        /// against these bounds.
        /// </summary>
        private static readonly Temperature minValue = new Temperature(0); private static readonly Temperature maxValue = new Temperature(double.MaxValue);
        private readonly double kelvin;
        private Temperature(double degreesKelvin)
        {
            kelvin = degreesKelvin;
        }
        public static Temperature MaxValue => maxValue;
        public static Temperature MinValue => minValue;
        public double DegreesKelvin => kelvin;
        public double DegreesCelsius => DegreesKelvin - 273.15;
        /// <summary>
        /// Example: 300 K gives 26.85 °C, and 26.85 * 1.8 + 32 = 80.33 °F.
        /// </summary>
        public double DegreesFahrenheit => DegreesCelsius * 1.8 + 32;
        public static bool operator ==(Temperature left, Temperature right)
        {
            return left.Equals(right);
        }
        public static bool operator !=(Temperature left, Temperature right)
        {
            return !(left == right);
        }
        public static bool operator <(Temperature left, Temperature right)
        {
            return left.CompareTo(right) < 0;
        }
        public static bool operator <=(Temperature left, Temperature right)
        {
            return left.CompareTo(right) <= 0;
        }
        public static bool operator >(Temperature left, Temperature right)
        {
            return left.CompareTo(right) > 0;
        }
        public static bool operator >=(Temperature left, Temperature right)
        {
            return left.CompareTo(right) >= 0;
        }
        /// <summary>
        /// Adds the kelvin values directly, e.g. 300 K + 10 K = 310 K; the result skips the
        /// factories' finite-value check.
        /// </summary>
        public static Temperature operator +(Temperature left, Temperature right)
        {
            return new Temperature(left.DegreesKelvin + right.DegreesKelvin);
        }
        public static Temperature operator -(Temperature left, Temperature right)
        {
            return new Temperature(left.DegreesKelvin - right.DegreesKelvin);
        }
        public static Temperature FromDegreesKelvin(double value)
        {
            if (!value.IsNaN() && !double.IsInfinity(value)) { } else { throw new ArgumentOutOfRangeException("value", "Value must be valid."); }
            return new Temperature(value);
        }
        public static Temperature FromDegreesCelsius(double value)
        {
            if (!value.IsNaN() && !double.IsInfinity(value)) { } else { throw new ArgumentOutOfRangeException("value", "Value must be valid."); }
            return new Temperature(value + 273.15);
        }
        public static Temperature FromDegreesFahrenheit(double value)
        {
            if (!value.IsNaN() && !double.IsInfinity(value)) { } else { throw new ArgumentOutOfRangeException("value", "Value must be valid."); }
            // Converts to Celsius first and lets FromDegreesCelsius add 273.15, e.g. 212 °F gives
            // 100 °C and then 373.15 K.
            return FromDegreesCelsius((value - 32) / 1.8);
        }
        public int CompareTo(object? obj)
        {
            // Any object that is not a Temperature, including null, makes this value compare as
            // greater by returning 1.
            if (obj is Temperature) { } else return 1;
            Temperature other = (Temperature)obj;
            return CompareTo(other);
        }
        public int CompareTo(Temperature other)
        {
            // double.CompareTo orders NaN below every other value, so the ordering stays total.
            return DegreesKelvin.CompareTo(other.DegreesKelvin);
        }
        public bool Equals(Temperature other)
        {
            // double.Equals treats NaN as equal to NaN, unlike the double == operator, so this
            // type's == does too.
            return DegreesKelvin.Equals(other.DegreesKelvin);
        }
        public override bool Equals(object? obj)
        {
            if (obj is Temperature) { } else return false;
            Temperature other = (Temperature)obj;
            return Equals(other);
        }
        public override int GetHashCode()
        {
            // Hashes only the kelvin value, so equal temperatures give equal hash codes.
            return HashCode.Combine(DegreesKelvin);
        }
    }
}
