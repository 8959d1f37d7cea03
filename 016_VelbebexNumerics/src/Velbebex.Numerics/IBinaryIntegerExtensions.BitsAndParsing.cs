using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Velbebex.Numerics
{
    public static partial class IBinaryIntegerExtensions
    {
        /// <summary>Returns <paramref name="value"/> with bit <paramref name="bitPosition"/> (0: the lowest) set to 1.</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T SetBit<T>(this T value, int bitPosition) where T : struct, IConvertible
        {
            // ToBits widens to ulong so one shift serves every T up to 64 bits. CheckedBit keeps
            // the shift in range, because C# masks ulong shift counts to 6 bits, so 1UL << 64
            // equals 1.
            return GenericMath<T>.FromBits(GenericMath<T>.ToBits(value) | (1UL << CheckedBit<T>(bitPosition)));
        }

        /// <summary>Returns <paramref name="value"/> with bit <paramref name="bitPosition"/> (0: the lowest) set to 0.</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T ResetBit<T>(this T value, int bitPosition) where T : struct, IConvertible
        {
            // ~ inverts all 64 bits, and FromBits converts the result back to T.
            return GenericMath<T>.FromBits(GenericMath<T>.ToBits(value) & ~(1UL << CheckedBit<T>(bitPosition)));
        }

        /// <summary>True when bit <paramref name="bitPosition"/> (0: the lowest) of <paramref name="value"/> is 1.</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool BitIsSet<T>(this T value, int bitPosition) where T : struct, IConvertible
        {
            return (GenericMath<T>.ToBits(value) & (1UL << CheckedBit<T>(bitPosition))) != 0;
        }

        /// <summary>Parses "0x…" (or "0X…") as hexadecimal, anything else as a decimal integer (invariant culture).</summary>
        public static bool TryParseHexOrDecimal<T>(this string value, out T result) where T : struct, IConvertible
        {
            // result is default on every failure path, and a null input returns false instead of
            // throwing.
            result = default;
            if (value is null)
            {
                return false;
            }

            // Whitespace is trimmed before the prefix test, so " 0x1F " parses as hex.
            // AllowHexSpecifier takes digits only, so "0x" alone fails, and a signed "-0x5" falls
            // to the decimal branch and fails. NumberStyles.Integer allows a leading sign.
            var text = value.Trim();
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? GenericMath<T>.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result)
                : GenericMath<T>.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        /// <inheritdoc cref="TryParseHexOrDecimal{T}(string, out T)"/>
        public static bool TryParseHexOrDecimal<T>(this ReadOnlySpan<char> value, out T result) where T : struct, IConvertible
        {
            // This copies the span to a string and follows the same rules.
            return TryParseHexOrDecimal(value.ToString(), out result);
        }

        /// <summary>
        /// The width comes from Marshal.SizeOf&lt;T&gt;: for int it is 4 * 8 = 32, so valid
        /// positions are 0..31, and anything negative or at least the width throws.
        /// </summary>
        private static int CheckedBit<T>(int bitPosition)
        {
            int bits = System.Runtime.InteropServices.Marshal.SizeOf<T>() * 8;
            if (bitPosition < 0 || bitPosition >= bits)
            {
                throw new ArgumentOutOfRangeException(nameof(bitPosition));
            }

            return bitPosition;
        }
    }
}
