/*
 * Wraps a managed thread id int in a read-only struct, with implicit conversions both ways so
 * Environment.CurrentManagedThreadId can be assigned to it directly, as ThreadUsageTracker does.
 * Equality, hashing and ordering all compare the wrapped int, which lets the type key the
 * per-thread level of the tracker's usage dictionary.
 */
namespace QuavoRix.Threading;

public readonly struct ManagedThreadId
{
    /// <summary>
    /// A default instance holds 0; ThreadUsageTracker keeps the UI thread id as a nullable
    /// ManagedThreadId so that an unset id is null rather than 0.
    /// </summary>
    private int Value { get; }

    public ManagedThreadId(int value) => Value = value;

    public static implicit operator int(ManagedThreadId value) => value.Value;
    public static implicit operator ManagedThreadId(int value) => new(value);
    public static ManagedThreadId operator -(ManagedThreadId left, ManagedThreadId right) => new(left.Value - right.Value);
    /// <summary>
    /// Arithmetic here is unchecked unless this project enables overflow checking, so negating
    /// int.MinValue returns int.MinValue.
    /// </summary>
    public static ManagedThreadId operator -(ManagedThreadId value) => new(-value.Value);
    public static bool operator !=(ManagedThreadId left, ManagedThreadId right) => left.Value != right.Value;
    public static ManagedThreadId operator %(ManagedThreadId left, int right) => left.Value % right;
    public static ManagedThreadId operator %(ManagedThreadId left, ManagedThreadId right) => left.Value % right.Value;
    public static ManagedThreadId operator *(ManagedThreadId left, ManagedThreadId right) => new(left.Value * right.Value);
    public static ManagedThreadId operator /(ManagedThreadId value, int divisor) => new(value.Value / divisor);
    public static ManagedThreadId operator +(ManagedThreadId value) => new(value.Value);
    public static bool operator <(ManagedThreadId left, ManagedThreadId right) => left.Value < right.Value;
    public static bool operator <=(ManagedThreadId left, ManagedThreadId right) => left.Value <= right.Value;
    public static bool operator ==(ManagedThreadId left, ManagedThreadId right) => left.Value == right.Value;
    public static bool operator >(ManagedThreadId left, ManagedThreadId right) => left.Value > right.Value;
    public static bool operator >=(ManagedThreadId left, ManagedThreadId right) => left.Value >= right.Value;
    public override bool Equals(object? obj) => obj is ManagedThreadId other && Value == other.Value;
    public override int GetHashCode() => Value.GetHashCode();
    public override string ToString() => Value.ToString();
}
