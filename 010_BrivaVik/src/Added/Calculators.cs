/*
 * Implements ICalculator<T> for ten built-in number types, with the four basic operations written
 * out per type so generic code can do arithmetic through the interface. C# promotes sbyte, byte,
 * short and ushort operands to int, so those results are cast back to the narrow type; the wider
 * types use their own operators directly.
 */
namespace BrivaVik;

// The calculators that Calculator.Create<T> hands out, one per number type.

internal sealed class SByteCalculator : ICalculator<sbyte>
{
    /// <summary>
    /// The sum is computed as an int and the cast keeps only the low byte, so without overflow
    /// checking 100 + 100 = 200 wraps to -56 rather than throwing.
    /// </summary>
    public sbyte Add(sbyte n0, sbyte n1) => (sbyte)(n0 + n1);
    public sbyte Subtract(sbyte n0, sbyte n1) => (sbyte)(n0 - n1);
    public sbyte Multiply(sbyte n0, sbyte n1) => (sbyte)(n0 * n1);
    /// <summary>
    /// Integer division truncates toward zero and throws DivideByZeroException when n1 is 0; -128 /
    /// -1 gives 128 as an int, which the cast wraps back to -128.
    /// </summary>
    public sbyte Divide(sbyte n0, sbyte n1) => (sbyte)(n0 / n1);
}

internal sealed class ByteCalculator : ICalculator<byte>
{
    public byte Add(byte n0, byte n1) => (byte)(n0 + n1);
    /// <summary>
    /// Subtraction below zero wraps: 3 - 5 is -2 as an int and becomes 254 after the cast to byte.
    /// </summary>
    public byte Subtract(byte n0, byte n1) => (byte)(n0 - n1);
    public byte Multiply(byte n0, byte n1) => (byte)(n0 * n1);
    public byte Divide(byte n0, byte n1) => (byte)(n0 / n1);
}

internal sealed class Int16Calculator : ICalculator<short>
{
    public short Add(short n0, short n1) => (short)(n0 + n1);
    public short Subtract(short n0, short n1) => (short)(n0 - n1);
    public short Multiply(short n0, short n1) => (short)(n0 * n1);
    public short Divide(short n0, short n1) => (short)(n0 / n1);
}

internal sealed class UInt16Calculator : ICalculator<ushort>
{
    public ushort Add(ushort n0, ushort n1) => (ushort)(n0 + n1);
    public ushort Subtract(ushort n0, ushort n1) => (ushort)(n0 - n1);
    public ushort Multiply(ushort n0, ushort n1) => (ushort)(n0 * n1);
    public ushort Divide(ushort n0, ushort n1) => (ushort)(n0 / n1);
}

internal sealed class Int32Calculator : ICalculator<int>
{
    public int Add(int n0, int n1) => (n0 + n1);
    public int Subtract(int n0, int n1) => (n0 - n1);
    /// <summary>
    /// No cast is needed, and overflow follows the compilation's checked setting, so int.MaxValue +
    /// 1 gives int.MinValue when unchecked.
    /// </summary>
    public int Multiply(int n0, int n1) => (n0 * n1);
    public int Divide(int n0, int n1) => (n0 / n1);
}

internal sealed class UInt32Calculator : ICalculator<uint>
{
    public uint Add(uint n0, uint n1) => (n0 + n1);
    public uint Subtract(uint n0, uint n1) => (n0 - n1);
    public uint Multiply(uint n0, uint n1) => (n0 * n1);
    public uint Divide(uint n0, uint n1) => (n0 / n1);
}

internal sealed class Int64Calculator : ICalculator<long>
{
    public long Add(long n0, long n1) => (n0 + n1);
    public long Subtract(long n0, long n1) => (n0 - n1);
    public long Multiply(long n0, long n1) => (n0 * n1);
    public long Divide(long n0, long n1) => (n0 / n1);
}

internal sealed class UInt64Calculator : ICalculator<ulong>
{
    public ulong Add(ulong n0, ulong n1) => (n0 + n1);
    public ulong Subtract(ulong n0, ulong n1) => (n0 - n1);
    public ulong Multiply(ulong n0, ulong n1) => (n0 * n1);
    public ulong Divide(ulong n0, ulong n1) => (n0 / n1);
}

internal sealed class SingleCalculator : ICalculator<float>
{
    public float Add(float n0, float n1) => (n0 + n1);
    public float Subtract(float n0, float n1) => (n0 - n1);
    public float Multiply(float n0, float n1) => (n0 * n1);
    /// <summary>
    /// Floating-point division never throws: 1 / 0 gives positive infinity and 0 / 0 gives NaN.
    /// </summary>
    public float Divide(float n0, float n1) => (n0 / n1);
}

internal sealed class DoubleCalculator : ICalculator<double>
{
    public double Add(double n0, double n1) => (n0 + n1);
    public double Subtract(double n0, double n1) => (n0 - n1);
    public double Multiply(double n0, double n1) => (n0 * n1);
    public double Divide(double n0, double n1) => (n0 / n1);
}
