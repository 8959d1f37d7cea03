/*
 * Compares doubles with a tolerance that grows with the size of the operands, and reads a double's
 * raw bits through a struct that overlays it. IsApproximatelyGreater relies on
 * AreApproximatelyEqual, so a value that is strictly larger but within that tolerance does not
 * count as greater.
 */
using System.Runtime.InteropServices;

namespace Converters;

internal static class DoubleComparison
{
    public static bool AreApproximatelyEqual(double left, double right)
    {
        if (left == right)
        {
            return true;
        }

        // The added 10 keeps the tolerance above zero near 0. For example, 1 and 1 + 1e-15 give
        // epsilon (1 + 1 + 10) * 5e-16 = 6e-15, so they count as equal.
        double epsilon = (Math.Abs(left) + Math.Abs(right) + 10.0) * 5E-16;
        double diff = left - right;
        return -epsilon < diff && diff < epsilon;
    }

    public static bool IsApproximatelyGreater(double left, double right)
    {
        if (left > right)
        {
            return !AreApproximatelyEqual(left, right);
        }

        return false;
    }

    public static bool IsSpecialValue(double value)
    {
        DoubleBits number = new DoubleBits() { DoubleValue = value };

        long exponent = (long)(number.UintValue & 9218868437227405312U);
        ulong mantissa = number.UintValue & 4503599627370495U;
        if (exponent == 4503599627370496)
        {
            return mantissa > 0;
        }

        if (exponent != 9218868437227405312)
        {
            return false;
        }

        return mantissa > 0;
    }

    /// <summary>
    /// Both fields start at offset 0, so writing DoubleValue exposes its exact bit pattern through
    /// UintValue without a numeric conversion.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct DoubleBits
    {
        [FieldOffset(0)]
        internal double DoubleValue;

        [FieldOffset(0)]
        internal readonly ulong UintValue;
    }
}
