using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A read-only collection that holds one item.
/// </summary>
internal sealed class SingleItemCollection<T> : IReadOnlyCollection<T>
{
    private readonly T item;

    public SingleItemCollection(T item)
    {
        this.item = item;
    }

    public int Count => 1;

    public IEnumerator<T> GetEnumerator()
    {
        yield return item;
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
