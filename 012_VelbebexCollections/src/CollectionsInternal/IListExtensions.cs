using System.Collections;
using System.Runtime.CompilerServices;

namespace Velbebex.Collections;

public static class IListExtensions
{
    /// <summary>Searches for an element that matches the conditions defined by the specified predicate and returns the zero-based index of the element within the entire `IList`.</summary>
    public static int FindIndex(this IList list, Predicate<object?> match)
    {
        ArgumentNullException.ThrowIfNull(match);

        // A null list returns -1 rather than throwing; only the predicate is required.
        if (list is not null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return i;
                }
            }
        }

        return -1;
    }

    public static void RemoveAt(this IList list, Index index)
    {
        // A from-end index resolves against the current count, so ^1 on a list of 5 removes offset
        // 4.
        var offset = index.GetOffset(list.Count);

        list.RemoveAt(offset);
    }

    public static void RemoveAndDisposeAt(this IList list, Index index)
    {
        // The element is disposed while still in the list, then removed; both steps resolve the
        // index against the same count.
        if (list[index.GetOffset(list.Count)] is IDisposable)
        {
            ((IDisposable)list[index.GetOffset(list.Count)]).Dispose();
        }

        RemoveAt(list, index);
    }

    public static bool IndexIsInRange(this IList collection, int index) => index >= 0 && index < collection.Count;

    /// <summary>Be sure the <see cref="IList"/> contains at least one item before calling.</summary>
    public static int LastIndex(this IList collection) => collection.Count - 1;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsEmpty(this IList list) => list.Count == 0;

}
