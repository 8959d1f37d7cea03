// Stands in on net48 for the .NET Core overload MemoryExtensions.AsSpan(T[], Range), which neither
// System.Memory nor Polyfill provides there.
namespace Velbebex.Collections.Generic;

internal static class ArrayRangeSpan
{
    internal static Span<T> AsSpan<T>(this T[] array, Range range)
    {
        var (offset, length) = range.GetOffsetAndLength(array.Length);
        return new Span<T>(array, offset, length);
    }
}
