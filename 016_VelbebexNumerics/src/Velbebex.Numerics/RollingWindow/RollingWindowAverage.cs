/*
 * Holds the state of a fixed-length rolling window over values of T: a buffer with a write
 * position, a count of values seen, a running double sum and a Current value. The sequence
 * overload of Push feeds each item in order to the single-value Push.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Velbebex.Numerics.RollingWindow
{
    public sealed partial class RollingWindowAverage<T> where T : IComparable<T>, IEquatable<T>, IFormattable, IConvertible
    {
        private readonly T[] buffer; private int position; private long count; private double sum; private readonly long length; private bool zeroIfNotMature; private T current;
        public long Length => length;
        public bool ZeroIfNotMature
        {
            get => zeroIfNotMature;
            set => zeroIfNotMature = value;
        }
        /// <summary>
        /// True once count reaches Length, for example after the fifth value when Length is 5.
        /// </summary>
        public bool Mature => count >= Length;
        public T Current
        {
            get => current;
            private set => current = value;
        }
        public void Push(IEnumerable<T> values)
        {
            ArgumentNullException.ThrowIfNull(values);
            foreach (var value in values) { Push(value); }
        }
    }
}
