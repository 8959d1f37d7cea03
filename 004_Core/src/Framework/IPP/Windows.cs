/*
 * Multiplies an array in place by a Blackman, Hann, Hamming or Bartlett window. The four public
 * methods differ only in the window type they pass to Apply, which takes each sample's factor from
 * Weight.
 */
using System;
using Velbebex.Interfaces.Performance;

namespace Velbebex.Performance.IPP.Filters
{
    /// <summary>
    /// The window functions of Intel IPP (ippsWin*), computed in managed code.
    /// w[n] for n = 0 .. N−1 over the whole length.
    /// </summary>
    public class IntelIppWindowingFunctions : IWindowingFunctions
    {
        public void ApplyStandardBlackmanWindowing(float[] data)
        {
            Apply(data, WindowType.Blackman);
        }

        public void ApplyHannWindowing(float[] data)
        {
            Apply(data, WindowType.Hann);
        }

        public void ApplyHammingWindowing(float[] data)
        {
            Apply(data, WindowType.Hamming);
        }

        public void ApplyBartlettWindowing(float[] data)
        {
            Apply(data, WindowType.Bartlett);
        }

        private static void Apply(float[] data, WindowType windowType)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            for (int n = 0; n < data.Length; n++)
            {
                data[n] = (float)(data[n] * Weight(windowType, n, data.Length));
            }
        }

        /// <summary>The weight of sample <paramref name="n"/> of a window of <paramref name="length"/> samples.</summary>
        internal static double Weight(WindowType windowType, int n, int length)
        {
            // With fewer than two samples, length − 1 would be zero, so the weight is fixed at 1.
            if (length < 2)
            {
                return 1.0;
            }

            // x runs from 0 at the first sample to 1 at the last, so both ends of the array are
            // the window's endpoints.
            double x = (double)n / (length - 1);
            switch (windowType)
            {
                case WindowType.Bartlett:
                    // For length 5, n = 1 gives x = 0.25 and a weight of 0.5; the middle sample
                    // gets 1.
                    return x <= 0.5 ? 2 * x : 2 - 2 * x;
                case WindowType.Blackman:
                    // The endpoints come to 0.42 − 0.5 + 0.08 = 0.
                    return 0.42 - 0.5 * Math.Cos(2 * Math.PI * x) + 0.08 * Math.Cos(4 * Math.PI * x);
                case WindowType.Hamming:
                    // The endpoints stay at 0.08 instead of reaching zero.
                    return 0.54 - 0.46 * Math.Cos(2 * Math.PI * x);
                case WindowType.Hann:
                    // For length 5, n = 2 gives x = 0.5 and a weight of 0.5 − 0.5·cos π = 1.
                    return 0.5 - 0.5 * Math.Cos(2 * Math.PI * x);
                case WindowType.Rectangular:
                    return 1.0;
                default:
                    throw new ArgumentOutOfRangeException(nameof(windowType));
            }
        }
    }
}
