// Stands in on net48 for System.Collections.Generic.ReferenceEqualityComparer (.NET 5), used by ThreadUsageTracker.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuavoRix;

internal sealed class ReferenceEqualityComparer : IEqualityComparer<object?>
{
    public static ReferenceEqualityComparer Instance { get; } = new ReferenceEqualityComparer();

    public new bool Equals(object? x, object? y) => ReferenceEquals(x, y);

    public int GetHashCode(object? obj) => RuntimeHelpers.GetHashCode(obj);
}
