/*
 * Wraps one value as an IReadOnlyList without an array. Count is fixed at 1, and enumeration
 * yields that single item once.
 */
using System.Collections;

namespace AtfxTools
{
    /// <summary>A read-only list that holds exactly one item.</summary>
    public sealed class SingleItemList<T> : IReadOnlyList<T>
    {
        private readonly T item;

        public SingleItemList(T item)
        {
            this.item = item;
        }

        public int Count => 1;

        /// <summary>
        /// Only index 0 is valid; any other index, negative ones included, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index] => index == 0 ? item : throw new ArgumentOutOfRangeException(nameof(index));

        public IEnumerator<T> GetEnumerator()
        {
            yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
