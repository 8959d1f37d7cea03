/*
 * Base for rolling windows kept in a double-ended queue of values, each tagged with the index at
 * which it leaves the window. Derived classes implement Push(T) and use the Index counter and the
 * protected helpers to add at the back and remove from either end.
 */
using Nito.Collections;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Velbebex.Numerics.RollingWindow
{
    public abstract class RollingWindowBase<T> where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
    {
        private readonly Deque<IndexedValue> queue = new Deque<IndexedValue>(); private readonly long length; private int index;
        protected readonly record struct IndexedValue(long RemoveIndex, T Value);
        protected RollingWindowBase(long length)
        {
            // Lengths below 3 throw; for example 2 is rejected and 3 is accepted.
            if (length >= 3) { } else { throw new ArgumentOutOfRangeException(nameof(length), "Length of rolling window must be at least 3 (1 removed point, 1 new point, and 1 interior point)."); }
            this.length = length;
        }
        /// <summary>
        /// The front entry's value, or null when the queue is empty, which the struct constraint
        /// allows as Nullable&lt;T&gt;.
        /// </summary>
        public T? Current => Queue.Count > 0 ? Queue[0].Value : null;
        public long Length => length;
        protected IReadOnlyList<IndexedValue> Queue => queue.AsReadOnly();
        protected int Index { get => index; set => index = value; }
        public abstract void Push(T value);
        public void Push(IEnumerable<T> values)
        {
            ArgumentNullException.ThrowIfNull(values);
            foreach (var value in values) { Push(value); }
        }
        /// <summary>
        /// Rewinds Index and empties the queue so the window starts over; Length is kept.
        /// </summary>
        public void Reset()
        {
            Index = 0;
            queue.Clear();
        }
        protected IndexedValue RemoveFromFront()
        {
            return queue.RemoveFromFront();
        }
        protected IndexedValue RemoveFromBack()
        {
            return queue.RemoveFromBack();
        }
        protected void AddToBack(IndexedValue value)
        {
            queue.AddToBack(value);
        }
    }
}
