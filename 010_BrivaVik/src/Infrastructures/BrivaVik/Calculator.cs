using System;

namespace BrivaVik;

/// <summary>
/// Provides methods for creating instances of types that implement the ICalculator<T> interface.
/// </summary>
/// <remarks>Use this class to obtain concrete ICalculator<T> implementations for supported value types. The
/// Create<T>() method selects the appropriate implementation based on the specified type argument. Calculators for sbyte,
/// byte, short, ushort, int, uint, long, ulong, float, and double types are built-in. Attempting to create a calculator
/// for an unsupported type will result in a runtime exception.</remarks>
public static class Calculator
{
    public static ICalculator<T> Create<T>()
    {
        // The cast goes through object because a concrete calculator cannot be converted to
        // ICalculator<T> for an open T. Each call returns a new instance.
        if (typeof(T) == typeof(sbyte)) return (ICalculator<T>)(object)new SByteCalculator();
        if (typeof(T) == typeof(byte)) return (ICalculator<T>)(object)new ByteCalculator();
        if (typeof(T) == typeof(short)) return (ICalculator<T>)(object)new Int16Calculator();
        if (typeof(T) == typeof(ushort)) return (ICalculator<T>)(object)new UInt16Calculator();
        if (typeof(T) == typeof(int)) return (ICalculator<T>)(object)new Int32Calculator();
        if (typeof(T) == typeof(uint)) return (ICalculator<T>)(object)new UInt32Calculator();
        if (typeof(T) == typeof(long)) return (ICalculator<T>)(object)new Int64Calculator();
        if (typeof(T) == typeof(ulong)) return (ICalculator<T>)(object)new UInt64Calculator();
        if (typeof(T) == typeof(float)) return (ICalculator<T>)(object)new SingleCalculator();
        if (typeof(T) == typeof(double)) return (ICalculator<T>)(object)new DoubleCalculator();
        // Only exact type matches succeed, so nullable types and enums also end here.
        throw new NotSupportedException();
    }
}
