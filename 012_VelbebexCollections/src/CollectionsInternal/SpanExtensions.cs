using System.Runtime.CompilerServices;


namespace Velbebex.Collections;
#pragma warning disable CS0162 // Unreachable code detected


/// <summary>
/// ValueAtIndexEquals checks the resolved offset before reading, so an index outside the span
/// returns false instead of throwing. For a span of length 3, ^1 resolves to offset 2 and ^4 to -1,
/// which gives false. Equality uses the default comparer for T.
/// </summary>
public static class SpanExtensions
{
    /// <summary>
    /// Concatenates the elements of a <see cref="ReadOnlySpan{T}"/> of strings, using the specified separator between each element.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string Join(this ReadOnlySpan<string> value, string separator) =>
        string.Join(separator, value);

    /// <summary>Determines whether this span has the same value at the specified <paramref name="index"/> as the specified value.</summary>
    /// <typeparam name="T">The type of the element in the span.</typeparam>
    /// <param name="span">The <see cref="ReadOnlySpan{T}"/> to check for the value at the specified index.</param>
    /// <param name="index">The index in the span to check.</param>
    /// <param name="value">The value to compare with the value at the specified position in the span.</param>
    /// <returns>
    /// <see langword="true"/> if the value calculated at <paramref name="index"/> equals <paramref name="value"/>;
    /// otherwise, <see langword="false"/>, also if the index is out of range.
    /// </returns>
    /// <example>
    /// <code>
    /// Span&lt;string&gt; values = [ "apple", "banana", "cherry" ];
    /// if (values.ValueAtIndexEquals(^1, "cherry"))  // True because we're checking the last index...
    /// </code>
    /// </example>
    public static bool ValueAtIndexEquals<T>(this ReadOnlySpan<T> span, Index index, T value) =>
        span.IndexValid(index.GetOffset(span.Length)) && EqualityComparer<T>.Default.Equals(span[index], value);

    /// <summary>
    /// Returns a value indicating whether the specified index falls within the bounds of the span.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IndexValid<T>(this ReadOnlySpan<T> span, int index) => index >= 0 && index < span.Length;
}
