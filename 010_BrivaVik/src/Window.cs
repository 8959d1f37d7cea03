/*
 * An abstract base for window functions. Subclasses supply ToArray, which builds weights for a
 * length and amplitude, and the Apply overloads multiply a span of an array by those weights in
 * place. Create maps three WindowTypes values to subclasses.
 */
using System;

namespace BrivaVik
{
    public abstract class Window
    {
        public static Window Create(WindowTypes windowType)
        {
            switch (windowType)
            {
                case WindowTypes.Rectangular: return new RectangularWindow();
                case WindowTypes.Hann: return new HannWindow();
                case WindowTypes.Bartlett: return new BartlettWindow();
                // Hamming and Blackman, which Filter.ConvertWindowType accepts, throw here.
                default: throw new ArgumentException($"Unexpected WindowType: {windowType}");
            }
        }

        public virtual void Apply(float[] a)
        {
            Apply(a, 0, a.Length);
        }

        /// <summary>
        /// Unlike the float overload this one is not virtual, but it still calls the virtual ranged
        /// overload.
        /// </summary>
        public void Apply(double[] a)
        {
            Apply(a, 0, a.Length);
        }

        public virtual void Apply(float[] a, int offset, int count)
        {
            // The weights span count samples, so the window fits the span rather than the whole
            // array; offset + count past the array's end throws IndexOutOfRangeException.
            var w = ToArray(count);
            for (int r = offset, i = 0; i < count; r++, i++)
            {
                a[r] *= (float)w[i];
            }
        }

        public virtual void Apply(double[] a, int offset, int count)
        {
            var w = ToArray(count);
            for (int r = offset, i = 0; i < count; r++, i++)
            {
                a[r] *= w[i];
            }
        }

        public double[] ToArray(int length)
        {
            return ToArray(length, 1.0);
        }

        /// <summary>
        /// Fixes amplitude at 1, as the one-argument ToArray does.
        /// </summary>
        public double[] ToArray(int length, int center, int width)
        {
            return ToArray(length, 1, center, width);
        }

        public abstract double[] ToArray(int length, double amplitude);

        public abstract double[] ToArray(int length, double amplitude, int center, int width);
    }
}
