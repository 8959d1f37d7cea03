/*
 * Wraps a private List<T> and makes its read members public, while Add and Clear are internal, so
 * only code in the same assembly can change the contents.
 */
using System.Collections;
using System.Collections.Generic;

namespace BrivaVik;

/// <summary>
/// A list that its owner fills and others only read.
/// </summary>
public class ReadonlyList<T> : IReadonlyList<T>
{
    private readonly List<T> list = new();

    public T this[int index] => list[index];

    public int Count => list.Count;

    public int IndexOf(T item) => list.IndexOf(item);

    public bool Contains(T item) => list.Contains(item);

    public void CopyTo(T[] array, int arrayIndex) => list.CopyTo(array, arrayIndex);

    public IEnumerator<T> GetEnumerator() => list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();

    /// <summary>
    /// Nothing prevents duplicates or nulls from being added.
    /// </summary>
    internal void Add(T item) => list.Add(item);

    internal void Clear() => list.Clear();
}
