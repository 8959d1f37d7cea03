/*
 * Resize and fill helpers for List<T>. SetCount compares the current Count with the target and
 * delegates to ExpandTo to grow or to Truncate to shrink, and ExpandAndSetItemAtIndex uses
 * ExpandTo to make room for a write past the end. Each rejects a negative count or index with
 * ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;

namespace Velbebex.Collections.Generic;

public static class ListExtensions
{
    public static void AddIfNotNull<T>(this List<T> list, T maybeNullValue)
    {
        // For a non-nullable value type this test is always true, so the value is always added.
        if (maybeNullValue != null)
        {
            list.Add(maybeNullValue);
        }
    }

    public static void SetCount<T>(this List<T> list, int newCountValue, T valueForNewItems)
    {
        ArgumentNullException.ThrowIfNull(list);
        if (newCountValue < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(newCountValue), "value must be zero or positive");
        }
            
        if (list.Count < newCountValue)
        {
            list.ExpandTo(newCountValue, valueForNewItems);
        }
        else if (list.Count > newCountValue)
        {
            list.Truncate(newCountValue);
        }
    }

    public static void Truncate<T>(this List<T> list, int newCountValue)
    {
        ArgumentNullException.ThrowIfNull(list);
        if (newCountValue < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(newCountValue), "value must be zero or positive");
        }
            
        if (list.Count > newCountValue)
        {
            // Removes the whole tail in one call; shrinking five items to two drops indices 2 to
            // 4.
            list.RemoveRange(newCountValue, list.Count - newCountValue);
        }
    }
        
    public static void ExpandTo<T>(this List<T> list, int newCountValue, T valueForNewItems)
    {
        ArgumentNullException.ThrowIfNull(list);
        if (newCountValue < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(newCountValue), "value must be zero or positive");
        }
            
        if (list.Count < newCountValue)
        {
            list.EnsureCapacity(newCountValue);
            // The number to add is fixed before the loop because Count grows with each Add; going
            // from 2 to 5 items adds three copies.
            for (int i = 0, count = newCountValue - list.Count; i < count; ++i)
            {
                list.Add(valueForNewItems);
            }
        }
    }
        
    public static void ExpandAndSetItemAtIndex<T>(this List<T> list, int index, T value, T valueForNewItems)
    {
        ArgumentNullException.ThrowIfNull(list);
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "index is below zero");
        }

        if (index >= list.Count)
        {
            // Writing index 5 into a two-item list first grows it to six items filled with
            // valueForNewItems, then overwrites slot 5.
            list.ExpandTo(index + 1, valueForNewItems);
        }
        list[index] = value;
    }
}
