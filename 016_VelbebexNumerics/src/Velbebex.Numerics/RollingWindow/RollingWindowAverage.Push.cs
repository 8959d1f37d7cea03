using System;

namespace Velbebex.Numerics.RollingWindow
{
    public sealed partial class RollingWindowAverage<T>
    {
        /// <summary>The mean of the last <paramref name="length"/> values pushed.</summary>
        public RollingWindowAverage(long length)
        {
            ArgumentOutOfRangeException.ThrowIfLessThan(length, 1, nameof(length));
            this.length = length;
            buffer = new T[length];
        }

        public void Push(T value)
        {
            // Once the buffer is full, the slot at position holds the oldest value, so it leaves
            // sum before it is overwritten.
            if (count >= length)
            {
                sum -= GenericMath<T>.ToDouble(buffer[position]);
            }

            buffer[position] = value;
            sum += GenericMath<T>.ToDouble(value);
            position = (int)((position + 1) % length);
            count++;
            // The divisor is count until the window fills, then length. Pushing 2 and 4 into a
            // length-3 window gives a mean of 3.
            Current = zeroIfNotMature && !Mature ? default! : GenericMath<T>.FromDouble(sum / Math.Min(count, length));
        }
    }
}
