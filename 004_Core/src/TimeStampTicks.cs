/*
 * Wraps a long timestamp in a read-only struct; ThreadUsageTracker fills it from
 * Stopwatch.GetTimestamp through the implicit long conversion. Those values count Stopwatch ticks,
 * so the difference of two stamps divided by Stopwatch.Frequency gives seconds, not TimeSpan
 * ticks.
 */
namespace QuavoRix.Threading;

public readonly struct TimeStampTicks
{
    private long Value { get; }

    public TimeStampTicks(long value) => Value = value;

    public static implicit operator long(TimeStampTicks value) => value.Value;
    public static implicit operator TimeStampTicks(long value) => new(value);
    /// <summary>
    /// Subtracting a start stamp from a later one gives the elapsed ticks; for example 5000 - 2000
    /// yields 3000.
    /// </summary>
    public static TimeStampTicks operator -(TimeStampTicks left, TimeStampTicks right) => new(left.Value - right.Value);
    public static TimeStampTicks operator -(TimeStampTicks value) => new(-value.Value);
    public static bool operator !=(TimeStampTicks left, TimeStampTicks right) => left.Value != right.Value;
    /// <summary>
    /// The long remainder converts back implicitly to TimeStampTicks; a zero divisor here or in the
    /// division operator throws DivideByZeroException.
    /// </summary>
    public static TimeStampTicks operator %(TimeStampTicks left, long right) => left.Value % right;
    public static TimeStampTicks operator %(TimeStampTicks left, TimeStampTicks right) => left.Value % right.Value;
    public static TimeStampTicks operator *(TimeStampTicks left, TimeStampTicks right) => new(left.Value * right.Value);
    public static TimeStampTicks operator /(TimeStampTicks value, long divisor) => new(value.Value / divisor);
    public static TimeStampTicks operator +(TimeStampTicks value) => new(value.Value);
    public static bool operator <(TimeStampTicks left, TimeStampTicks right) => left.Value < right.Value;
    public static bool operator <=(TimeStampTicks left, TimeStampTicks right) => left.Value <= right.Value;
    public static bool operator ==(TimeStampTicks left, TimeStampTicks right) => left.Value == right.Value;
    public static bool operator >(TimeStampTicks left, TimeStampTicks right) => left.Value > right.Value;
    public static bool operator >=(TimeStampTicks left, TimeStampTicks right) => left.Value >= right.Value;
    /// <summary>
    /// Equals matches only another boxed TimeStampTicks, not a long with the same value.
    /// </summary>
    public override bool Equals(object? obj) => obj is TimeStampTicks other && Value == other.Value;
    public override int GetHashCode() => Value.GetHashCode();
    public override string ToString() => Value.ToString();
}
