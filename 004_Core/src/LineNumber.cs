/*
 * Wraps an int line number in a read-only struct whose implicit conversions to and from int let it
 * stand in for an int almost anywhere, while its operators and equality all act on the single
 * wrapped value. ThreadUsageTracker uses it as a dictionary key, so Equals and GetHashCode must
 * agree on that value.
 */
namespace QuavoRix.Threading;

public readonly struct LineNumber
{
    /// <summary>
    /// Holds 0 for default(LineNumber), so an unset value equals new LineNumber(0).
    /// </summary>
    private int Value { get; }

    public LineNumber(int value) => Value = value;

    public static implicit operator int(LineNumber value) => value.Value;
    public static implicit operator LineNumber(int value) => new(value);
    public static LineNumber operator -(LineNumber left, LineNumber right) => new(left.Value - right.Value);
    public static LineNumber operator -(LineNumber value) => new(-value.Value);
    public static bool operator !=(LineNumber left, LineNumber right) => left.Value != right.Value;
    /// <summary>
    /// The int remainder converts back implicitly, so new LineNumber(7) % 3 gives 1; a zero divisor
    /// throws DivideByZeroException.
    /// </summary>
    public static LineNumber operator %(LineNumber left, int right) => left.Value % right;
    public static LineNumber operator %(LineNumber left, LineNumber right) => left.Value % right.Value;
    public static LineNumber operator *(LineNumber left, LineNumber right) => new(left.Value * right.Value);
    public static LineNumber operator /(LineNumber value, int divisor) => new(value.Value / divisor);
    public static LineNumber operator +(LineNumber value) => new(value.Value);
    public static bool operator <(LineNumber left, LineNumber right) => left.Value < right.Value;
    public static bool operator <=(LineNumber left, LineNumber right) => left.Value <= right.Value;
    public static bool operator ==(LineNumber left, LineNumber right) => left.Value == right.Value;
    public static bool operator >(LineNumber left, LineNumber right) => left.Value > right.Value;
    public static bool operator >=(LineNumber left, LineNumber right) => left.Value >= right.Value;
    public override bool Equals(object? obj) => obj is LineNumber other && Value == other.Value;
    public override int GetHashCode() => Value.GetHashCode();
    public override string ToString() => Value.ToString();
}
