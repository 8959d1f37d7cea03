/*
 * Adds bit and parsing helpers for struct values and small integers. The generic class sends bit
 * writes and reads to SetBit, ResetBit and BitIsSet, and sends parsing to TryParseHexOrDecimal,
 * falling back to a caller's default. Its bit counts size each element with Marshal.SizeOf and
 * supply the upper bound that ByteExtensions checks positions against. The Int16 and Int32 classes
 * split a short into bytes and flip fixed low-bit masks.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Velbebex.Numerics
{
    public static partial class IBinaryIntegerExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T SetBitValue<T>(this T value, int bitPosition, bool bitValue) where T : struct, IConvertible
        {
            // if bitValue is true, set the bit to 1
            if (bitValue)
            {
                return SetBit(value, bitPosition);
            }

            // if bitValue is false, set the bit to 0
            return ResetBit(value, bitPosition);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool BitIsNotSet<T>(this T value, int bitPosition) where T : struct, IConvertible
        {
            return BitIsSet(value, bitPosition) == false;
        }

        /// <summary>
        /// Any input that TryParseHexOrDecimal rejects yields defaultValue, so the caller cannot
        /// tell a failed parse from a parsed default.
        /// </summary>
        public static T ParseHexOrDecimalOrDefault<T>(this string value, T defaultValue) where T : struct, IConvertible
        {
            if (TryParseHexOrDecimal(value, out T parsedValue))
            {
                return parsedValue;
            }

            return defaultValue;
        }

        public static T ParseHexOrDecimalOrDefault<T>(this ReadOnlySpan<char> value, T defaultValue) where T : struct, IConvertible
        {
            if (TryParseHexOrDecimal(value, out T parsedValue))
            {
                return parsedValue;
            }

            return defaultValue;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int BitCount<T>(this T[] values) where T : struct, IConvertible
        {
            // Uses the marshaled size of T: an int[3] gives 3 * 4 * 8 = 96 bits, and an empty
            // array gives 0.
            return values.Length * Marshal.SizeOf<T>() * 8;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int BitCount<T>(this ReadOnlySpan<T> values) where T : struct, IConvertible
        {
            return values.Length * Marshal.SizeOf<T>() * 8;
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int HighestValidBitIndex<T>(this T[] values) where T : struct, IConvertible
        {
            // One less than the bit count, so an empty array yields -1.
            return BitCount(values) - 1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int HighestValidBitIndex<T>(this ReadOnlySpan<T> values) where T : struct, IConvertible
        {
            return BitCount(values) - 1;
        }
    }

    public static class Int16Extensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte HighByte(this short value)
        {
            // After the shift, the byte cast keeps bits 8 to 15 whatever the sign: 0x1234 gives
            // 0x12, and -1 gives 0xFF.
            return (byte)((uint)value >> 8);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte LowByte(this short value)
        {
            return (byte)value;
        }
    }

    public static class Int32Extensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int InvertLower8Bits(this int value)
        {
            // XOR with 0xFF flips only bits 0 to 7 and leaves the sign bit alone: 0x1200 becomes
            // 0x12FF, and -1 becomes -256.
            return (Int32)((UInt32)(value) ^ 0xFF);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int InvertLower16Bits(this int value)
        {
            return (Int32)((UInt32)(value) ^ 0xFFFF);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int InvertLower24Bits(this int value)
        {
            return (Int32)((UInt32)(value) ^ 0xFFFFFF);
        }
    }
}
