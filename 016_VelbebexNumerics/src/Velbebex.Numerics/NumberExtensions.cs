using System;
using System.Runtime.CompilerServices;

namespace Velbebex.Numerics
{
    /// <summary>
    /// The order in which the bits of a byte array are numbered.
    /// </summary>
    public enum BitOrder
    {
        /// <summary>Bit 0 is the lowest bit of the last byte (big-endian numbering).</summary>
        Bit0IsLowBitOfLastIndex,

        /// <summary>Bit 0 is the lowest bit of the first byte (little-endian numbering).</summary>
        Bit0IsLowBitOfIndex0,

        /// <summary>Bit 0 is the highest bit of the first byte.</summary>
        Bit0IsHighBitOfIndex0,

        /// <summary>The numbering of a little-endian number: <see cref="Bit0IsLowBitOfIndex0"/>.</summary>
        LittleEndian = Bit0IsLowBitOfIndex0,

        /// <summary>The numbering of a big-endian number: <see cref="Bit0IsLowBitOfLastIndex"/>.</summary>
        BigEndian = Bit0IsLowBitOfLastIndex,
    }

    /// <summary>
    /// Small extension methods of the number types.
    /// </summary>
    public static class NumberExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNaN(this double value)
        {
            return double.IsNaN(value);
        }

        /// <summary>Limits <paramref name="value"/> to [<paramref name="minimum"/>, <paramref name="maximum"/>].</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double Clamp(this double value, double minimum, double maximum)
        {
            return value < minimum ? minimum : value > maximum ? maximum : value;
        }

        /// <summary>Limits <paramref name="value"/> to [<paramref name="minimum"/>, <paramref name="maximum"/>].</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Clamp(this int value, int minimum, int maximum)
        {
            return value < minimum ? minimum : value > maximum ? maximum : value;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int ClampToMaximum(this int value, int maximum)
        {
            return value > maximum ? maximum : value;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsOddInteger(this int value)
        {
            return (value & 1) != 0;
        }

        /// <summary>Shifts left by <paramref name="shift"/> bits; a negative shift moves the bits right.</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ulong ShiftLeft(this ulong value, int shift)
        {
            return shift >= 0 ? value << shift : value >> -shift;
        }
    }

    /// <summary>
    /// The tick of the numerics types (<see cref="Speed"/> is kept in picometres per tick).
    /// </summary>
    public static class Clock
    {
        public static class TickTimer
        {
            /// <summary>Ticks in one second: the 100 ns tick of <see cref="TimeSpan"/>.</summary>
            public const double TicksInOneSecondDecimal = TimeSpan.TicksPerSecond;
        }
    }
}
