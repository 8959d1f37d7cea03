/*
 * Converts loosely typed values (boxed numbers, chars, bools, and arrays of doubles holding byte
 * values) into ints, chars, strings, doubles, bytes, sums and bitwise results. Methods that take
 * objects send their input through a pattern switch, either Double or ToInt64Value, and any type
 * not listed there becomes zero instead of throwing. Unsigned and Signed build multi-byte values
 * with the first byte most significant. The bit-range readers first turn their doubles into bytes
 * with ToByteArray and then read the range little-endian. The class has no fields, so the methods
 * share no state and can be called in any order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using QuavoRix;
using Velbebex.Numerics;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

public static class AdditionalFunctionsAvailableInDidResponseAdvancedFormulas
{
    /// <inheritdoc cref="ConvertDigitalVariable.Int(char)" />
    public static int Int(char value) => value;
    /// <summary>
    /// The cast truncates toward zero, so 3.9 gives 3 and -3.9 gives -3.
    /// </summary>
    public static int Int(double value) => (int)value;
    /// <summary>
    /// Returns the UTF-16 code unit, so 'A' gives 65.
    /// </summary>
    public static int Int32(char value) => value;
    /// <inheritdoc cref="ConvertDigitalVariable.Int32(double)" />
    public static int Int32(double value) => (int)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Int64(double)" />
    public static long Int64(double value) => (long)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Char(double)" />
    public static char Char(double value) => (char)(ushort)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Char(bool)" />
    public static char Char(bool value) => (value ? '1' : '0');
    /// <summary>
    /// The float is truncated toward zero, the same way as the double overload.
    /// </summary>
    public static int Int(float value) => (int)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Int32(float)" />
    public static int Int32(float value) => (int)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Int64(float)" />
    public static long Int64(float value) => (long)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Int64(char)" />
    public static long Int64(char value) => value;
    /// <inheritdoc cref="ConvertDigitalVariable.Char(float)" />
    public static char Char(float value) => (char)(ushort)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Char(int)" />
    public static char Char(int value) => (char)value;
    /// <inheritdoc cref="ConvertDigitalVariable.Char(long)" />
    public static char Char(long value) => (char)value;
    /// <inheritdoc cref="ConvertDigitalVariable.String(char)" />
    public static string String(char value) => new(value, 1);
    /// <inheritdoc cref="ConvertDigitalVariable.String(object)" />
    public static string String(object value) => value.ToString();
    /// <summary>
    /// True for any value that ToInt64Value turns into a nonzero number. Null, strings and unlisted
    /// types map to 0 and give false. Doubles are truncated first, so 0.5 gives false.
    /// </summary>
    public static bool Boolean(object value) => ToInt64Value(value) != 0;
    /// <summary>
    /// Another name for Boolean with the same result.
    /// </summary>
    public static bool Bool(object value) => Boolean(value);
    /// <summary>
    /// StringBuilder.Append(object) writes each argument's ToString text and writes nothing for a
    /// null argument, so Concat(1, null, 'x') gives "1x".
    /// </summary>
    public static string Concat(params object[] args)
    {
        var sb = new StringBuilder();
        foreach (var arg in args)
            sb.Append(arg);
        return sb.ToString();
    }
    /// <summary>
    /// The listed numeric types and bool widen to double. Anything else, including null and
    /// strings, gives 0. ulong values above 2^53 can lose low-order digits.
    /// </summary>
    public static double Double(object value) => value switch
    {
        int a => a,
        long b => b,
        char c => c,
        double d => d,
        float f => f,
        bool e => e ? 1.0d : 0.0d,
        uint i => i,
        ulong j => j,
        short s => s,
        ushort u => u,
        byte y => y,
        sbyte sb => sb,
        _ => 0d
    };
    /// <inheritdoc cref="ConvertDigitalVariable.Byte(object)" />
    public static byte Byte(object value) => value switch
    {
        byte s => s,
        double d => d is >= ushort.MinValue and <= byte.MaxValue ? (byte)Math.Truncate(d) : (byte)0,
        float f => f is >= ushort.MinValue and <= byte.MaxValue ? (byte)Math.Truncate(f) : (byte)0,
        int i => i is >= ushort.MinValue and <= byte.MaxValue ? (byte)i : (byte)0,
        short s => s is >= 0 and <= byte.MaxValue ? (byte)s : (byte)0,
        long l => l is >= ushort.MinValue and <= byte.MaxValue ? (byte)l : (byte)0,
        uint ui => ui is <= byte.MaxValue ? (byte)ui : (byte)0,
        ushort us => us is <= byte.MaxValue ? (byte)us : (byte)0,
        ulong l => l is <= byte.MaxValue ? (byte)l : (byte)0,
        bool b => b ? (byte)1 : (byte)0,
        char c => c is <= (char)byte.MaxValue ? (byte)c : (byte)0,
        sbyte sb => sb is >= 0 ? (byte)sb : (byte)0,
        _ => 0
    };
    /// <inheritdoc cref="ConvertDigitalVariable.Single(object)" />
    public static float Single(object value) => value switch
    {
        int i => i,
        long l => l,
        char c => c,
        double d => (float)d,
        float f => f,
        bool b => b ? 1.0f : 0.0f,
        _ => 0.0f
    };
    /// <summary>
    /// Each argument goes through Double, so unlisted types add 0 and an empty call returns 0. For
    /// example, Sum(1, 'A', true) is 1 + 65 + 1 = 67.
    /// </summary>
    public static double Sum(params object[] args)
    {
        var sum = 0d;
        foreach (var arg in args)
            sum += Double(arg);
        return sum;
    }
    /// <inheritdoc cref="ConvertDigitalVariable.BitwiseAnd(object, object, object[])" />
    public static double BitwiseAnd(object arg1, object arg2, params object[] args)
    {
        // Starts from the first two operands and folds in the rest. Doubles are truncated by
        // ToInt64Value first, so BitwiseAnd(12.7, 10) is 12 & 10 = 8. The long result is returned
        // as a double.
        var result = ToInt64Value(arg1) & ToInt64Value(arg2);
        for (var i = 0; i < args.Length; i++)
        {
            var arg = ToInt64Value(args[i]);
            result &= arg;
        }
        return result;
    }
    /// <inheritdoc cref="ConvertDigitalVariable.BitwiseOr(object, object, object[])" />
    public static double BitwiseOr(object arg1, object arg2, params object[] args)
    {
        // Same fold as BitwiseAnd, using OR: BitwiseOr(12, 10) gives 14. An argument of an
        // unlisted type becomes 0 and changes nothing.
        var result = ToInt64Value(arg1) | ToInt64Value(arg2);
        for (var i = 0; i < args.Length; i++)
        {
            var arg = ToInt64Value(args[i]);
            result |= arg;
        }
        return result;
    }
    /// <inheritdoc cref="ConvertDigitalVariable.BitwiseXor(object, object, object[])" />
    public static double BitwiseXor(object arg1, object arg2, params object[] args)
    {
        // XOR fold: BitwiseXor(12, 10) gives 6. Passing the same extra value twice cancels out.
        var result = ToInt64Value(arg1) ^ ToInt64Value(arg2);
        for (var i = 0; i < args.Length; i++)
        {
            var arg = ToInt64Value(args[i]);
            result ^= arg;
        }
        return result;
    }
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(int, int)" />
    public static int LeftShift(int value, int shiftCount) => value << (shiftCount & 0x1F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(int, int)" />
    public static int RightShift(int value, int shiftCount) => value >> (shiftCount & 0x1F);
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(long, int)" />
    public static long LeftShift(long value, int shiftCount) => value << (shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(long, int)" />
    public static long RightShift(long value, int shiftCount) => value >> (shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(double, int)" />
    public static double LeftShift(double value, int shiftCount) => (long)value << (shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(double, int)" />
    public static double RightShift(double value, int shiftCount) => (long)value >> (shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(float, int)" />
    public static float LeftShift(float value, int shiftCount) => (long)value << (shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(float, int)" />
    public static float RightShift(float value, int shiftCount) => (long)value >> (shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(int, double)" />
    public static int LeftShift(int value, double shiftCount) => value << ((int)shiftCount & 0x1F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(int, double)" />
    public static int RightShift(int value, double shiftCount) => value >> ((int)shiftCount & 0x1F);
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(long, double)" />
    public static long LeftShift(long value, double shiftCount) => value << ((int)shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(long, double)" />
    public static long RightShift(long value, double shiftCount) => value >> ((int)shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(double, double)" />
    public static double LeftShift(double value, double shiftCount) => (long)value << ((int)shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(double, double)" />
    public static double RightShift(double value, double shiftCount) => (long)value >> ((int)shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.LeftShift(float, double)" />
    public static float LeftShift(float value, double shiftCount) => (long)value << ((int)shiftCount & 0x3F);
    /// <inheritdoc cref="ConvertDigitalVariable.RightShift(float, double)" />
    public static float RightShift(float value, double shiftCount) => (long)value >> ((int)shiftCount & 0x3F);
    /// <summary>
    /// Reads the bytes with the first one most significant: each step multiplies by 256 and adds
    /// the next byte, so {0x01, 0x02} gives 258. A null or empty array gives 0.
    /// </summary>
    public static double Unsigned(params byte[] bytes)
    {
        var result = 0d;
        if (bytes != null)
            foreach (var b in bytes)
                result = result * 256 + b;
        return result;
    }
    /// <summary>
    /// Same accumulation as the byte overload, but the elements are not range-checked. Values above
    /// 255 or with fractions go straight into the sum, so {1, 300} gives 556.
    /// </summary>
    public static double Unsigned(params double[] bytes)
    {
        var result = 0d;
        if (bytes != null)
            foreach (var d in bytes)
                result = result * 256 + d;
        return result;
    }
    /// <inheritdoc cref="ConvertDigitalVariable.Signed(byte[])" />
    public static double Signed(params byte[] bytes) => bytes is [{ } b0, ..] && b0.BitIsSet(7)
        ? -(Unsigned(bytes.Select(b => (byte)~b).ToArray()) + 1)
        : Unsigned(bytes);
    /// <summary>
    /// If the first element, cast to byte, has bit 7 set, the value is read as two's complement:
    /// each byte is inverted, the result is read unsigned, 1 is added and the total is negated. For
    /// example, {0xFF, 0xFE} inverts to {0x00, 0x01}, which is 1; adding 1 gives 2, so the result
    /// is -2. An empty array falls through to Unsigned and gives 0.
    /// </summary>
    public static double Signed(params double[] bytes) => bytes is [{ } b0, ..] && ((byte)b0).BitIsSet(7)
        ? -(Unsigned(bytes.InvertedBytes()) + 1)
        : Unsigned(bytes);
    /// <inheritdoc cref="ConvertDigitalVariable.BitsToSignedInteger(double, double, double[])" />
    public static double BitsToSignedInteger(double bitPosition, double bitCount, params double[] values) =>
        ReadSignedBits(bitPosition.ToInt32OrZero(), bitCount.ToInt32OrZero(), values.ToByteArray());
    /// <inheritdoc cref="ConvertDigitalVariable.BitsToUnsignedInteger(double, double, double[])" />
    public static double BitsToUnsignedInteger(double bitPosition, double bitCount, params double[] values) =>
        ReadUnsignedBits(bitPosition.ToInt32OrZero(), bitCount.ToInt32OrZero(), values.ToByteArray());
    /// <summary>
    /// Doubles and floats are truncated toward zero. Null and unlisted types give 0, which is what
    /// makes Boolean false and adds nothing in the bitwise folds.
    /// </summary>
    private static long ToInt64Value(object a) => a switch
    {
        int i => i,
        long l => l,
        char c => c,
        double d => (long)d,
        float f => (long)f,
        bool b => b ? 1 : 0,
        uint n => n,
        ulong n => (long)n,
        short s => s,
        ushort u => u,
        byte y => y,
        sbyte sb => sb,
        _ => 0L
    };
    /// <summary>
    /// Each element is cast to byte and then complemented. Signed(double[]) uses this array as the
    /// one's-complement step before it adds 1.
    /// </summary>
    private static byte[] InvertedBytes(this double[] a)
    {
        var result = new byte[a.Length];
        for (var i = 0; i < a.Length; i++)
        {
            var num = (byte)a[i];
            result[i] = (byte)~num;
        }
        return result;
    }
    /// <summary>
    /// A bit count below 0 or above 53 returns 0, because a double holds integers exactly only up
    /// to 53 bits. Otherwise the range starting at the first argument is read from the bytes in
    /// little-endian order.
    /// </summary>
    private static double ReadUnsignedBits(int a, int b, params byte[] i) => b is < 0 or > 53
        ? 0
        : i.ConvertBitRangeToUInt64(a, b, ByteOrder.LittleEndian);
    /// <summary>
    /// Signed counterpart of ReadUnsignedBits, with the same 0 to 53 limit on the bit count and the
    /// same little-endian reading.
    /// </summary>
    private static double ReadSignedBits(int a, int b, params byte[] i) => b is < 0 or > 53
        ? 0
        : i.ConvertBitRangeToInt64(a, b, ByteOrder.LittleEndian);
    /// <summary>
    /// Truncates, then keeps the value only if it fits in an int. NaN fails the relational
    /// patterns, so it gives 0, as does 1e10. For example, 3.9 gives 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int ToInt32OrZero(this double a) => Math.Truncate(a) switch
    {
        >= int.MinValue and <= int.MaxValue and var n => (int)n,
        _ => 0
    };
    /// <summary>
    /// Truncates and keeps only values from 0 to 255. For example, 255.9 gives 255, while 256 and
    /// -1 give 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static byte ToByteOrZero(this double a) => Math.Truncate(a) switch
    {
        >= byte.MinValue and <= byte.MaxValue and var n => (byte)n,
        _ => 0
    };
    /// <summary>
    /// Produces an array of the same length in which out-of-range entries become zero bytes instead
    /// of wrapping. The bit-range readers receive this array.
    /// </summary>
    private static byte[] ToByteArray(this double[] a)
    {
        var result = new byte[a.Length];
        for (var i = 0; i < a.Length; i++)
            result[i] = a[i].ToByteOrZero();
        return result;
    }
}
