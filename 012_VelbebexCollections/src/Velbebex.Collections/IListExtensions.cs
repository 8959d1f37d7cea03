/*
 * Extension methods over IList<T> for filling, searching, removing and range-checking items by int
 * or Index position. The Index-based removers share one pattern: they check the bound on
 * index.Value, then call GetOffset against the current Count to get a concrete position. ExtractAt
 * and RemoveAndDisposeAt read the item first and then pass the same Index to the RemoveAt overload
 * here. AllInRange checks both ends through IndexValid before walking, and its shorter overload
 * supplies the last index as the end.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace Velbebex.Collections.Generic;

public static class IListExtensions
{
    /// <summary>
    /// Overwrites every existing slot with initialValue(i) and never changes Count; for a
    /// three-item list and i =&gt; i * i the result is 0, 1, 4.
    /// </summary>
    public static void Initialize<T>(this IList<T> list, Func<int, T> initialValue)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            list[i] = initialValue(i);
        }
    }
    
    /// <summary>
    /// Returns the first matching position, or -1 when nothing matches, which includes an empty
    /// list.
    /// </summary>
    public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
    {
        ArgumentNullException.ThrowIfNull(list);
        ArgumentNullException.ThrowIfNull(match);

        for (int i = 0; i < list.Count; ++i)
        {
            if (match(list[i]))
            {
                return i;
            }
        }

        return -1;
    }
    
    public static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
    {
        ArgumentNullException.ThrowIfNull(list);
        ArgumentNullException.ThrowIfNull(match);

        int result = 0;
        int count = list.Count - 1;

        // Walks from the end so that RemoveAt only shifts items already visited; removing 2s from
        // [1, 2, 2, 3] checks indices 3, 2, 1, 0 and returns 2.
        for (int i = count; i >= 0; i--)
        {
            if (match(list[i]))
            {
                list.RemoveAt(i);
                ++result;
            }
        }

        return result;
    }
    
    public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
    {
        ArgumentNullException.ThrowIfNull(list);
        ArgumentNullException.ThrowIfNull(collection);
        foreach (T t in collection)
        {
            list.Add(t);
        }
    }

    public static bool ValueAtIndexEquals<T>(this IList<T> list, Index index, T value)
    {
        // GetOffset maps ^1 on a three-item list to 2; an offset outside 0 to Count-1 yields false
        // instead of throwing, and the comparison uses the default equality comparer for T.
        int indexInt = index.GetOffset(list.Count);
        if (indexInt >= 0 && indexInt < list.Count)
        {
            return EqualityComparer<T>.Default.Equals(list[indexInt], value);
        }

        return false;
    }

    /// <summary>
    /// Both ends are inclusive and must be valid positions, so an empty list always throws; a start
    /// above the end walks backward, so start 4 and end 1 tests 4, 3, 2, 1 and stops at the first
    /// item that fails.
    /// </summary>
    public static bool AllInRange<T>(this IList<T> list, int rangeStartIndex, int rangeEndIndex, Func<T, bool> predicate)
    {
        if (!IndexValid(list, rangeStartIndex))
        {
            throw new ArgumentOutOfRangeException(nameof(rangeStartIndex));
        }
        if (!IndexValid(list, rangeEndIndex))
        {
            throw new ArgumentOutOfRangeException(nameof(rangeEndIndex));
        }

        bool result = true;
        if (rangeStartIndex <= rangeEndIndex)
        {
            for (T value; rangeStartIndex <= rangeEndIndex; ++rangeStartIndex)
            {
                value = list[rangeStartIndex];
                if (!predicate(value))
                {
                    result = false; 
                    break;
                }
            }
        }
        else // Reverse range sequence
        {
            for (T value; rangeStartIndex >= rangeEndIndex; --rangeStartIndex)
            {
                value = list[rangeStartIndex];
                if (!predicate(value))
                {
                    result = false; 
                    break;
                }
            }
        }

        return result; 
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool AllInRange<T>(this IList<T> list, int rangeStartIndex, Func<T, bool> predicate)
    {
        // Uses the last index as the end, so the walk runs from the start to the end of the list.
        return AllInRange(list, rangeStartIndex, list.Count - 1, predicate);
    }
    
    public static T ExtractAt<T>(this IList<T> list, Index index)
    {
        ArgumentOutOfRangeException.ThrowIfGreaterThan(index.Value, list.Count - 1);
        
        T result = list[index.GetOffset(list.Count)];
        // Passing the Index rather than an int resolves to the RemoveAt overload below, which
        // repeats the bound check and the offset.
        list.RemoveAt(index);
        
        return result;
    }

    public static void RemoveAt<T>(this IList<T> list, Index index)
    {
        ArgumentOutOfRangeException.ThrowIfGreaterThan(index.Value, list.Count - 1);
        
        int i = index.GetOffset(list.Count);
        list.RemoveAt(i);
    }

    public static void RemoveAndDisposeAt<T>(this IList<T> list, Index index)
    {
        ArgumentOutOfRangeException.ThrowIfGreaterThan(index.Value, list.Count - 1);
        
        // The item is disposed before it leaves the list, while it is still reachable at that
        // position.
        if (list[index.GetOffset(list.Count)] is IDisposable disposable)
        {
            disposable.Dispose();
        }
        
        list.RemoveAt(index);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IndexValid<T>(this IList<T> collection, int index)
    {
        return index >= 0 && index < collection.Count;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IndexesValid<T>(this IList<T> collection, int index1, int index2)
    {
        return IndexValid(collection, index1) && IndexValid(collection, index2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int LastIndex<T>(this IList<T> collection)
    {
        return collection.Count - 1;
    }

    /// <summary>
    /// Removes the last item.
    /// </summary>
    /// <returns>True if an item was removed.</returns>
    public static bool RemoveLastItem(this IList collection)
    {
        int lastIndex = Velbebex.Collections.IListExtensions.LastIndex(collection);

        // A negative last index means the collection is empty, so nothing is removed and false is
        // returned.
        bool itemRemoved = lastIndex >= 0;
        if (itemRemoved)
        {
            collection.RemoveAt(lastIndex);
        }
        return itemRemoved;
    }
}
