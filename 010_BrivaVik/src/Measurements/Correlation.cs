/*
 * Measures similarity by sliding the first length samples of one array along another and taking a
 * dot product at each shift. The SignalF overloads copy the first signal's settings through
 * CloneEmpty, fill in the new data and call Invalidate. Auto-correlation is the cross-correlation
 * of a signal with itself, using half its length as the window.
 */
using System;
using BrivaVik.Signals;

namespace BrivaVik.Measurements
{
    /// <summary>
    /// Processes correlations, i.e., measures similarity.
    /// </summary>
    public static class Correlation
    {
        /// <summary>
        /// Cross-correlates two signals.
        /// </summary>
        public static SignalF CrossCorrelation(SignalF s0, SignalF s1)
        {
            SignalF mQuotient = s0.CloneEmpty();
            mQuotient.Data = CrossCorrelation(s0.Data, s1.Data, s0.Data.Length / 2);
            mQuotient.Invalidate();
            return mQuotient;
        }

        public static float[] CrossCorrelation(float[] a0, float[] a1, int length)
        {
            // One result per shift from 0 up to, but excluding, a1.Length - length; e.g. 8 samples
            // with length 4 give shifts 0 to 3.
            float[] mQuotient = new float[a1.Length - length];
            for (int i = 0; i < mQuotient.Length; ++i)
            {
                mQuotient[i] = DotProduct(a0, a1, i, length);
            }
            return mQuotient;
        }

        private static float DotProduct(float[] a, float[] b, int bi, int length)
        {
            float y = 0;
            // Rejects windows running past the end of b; the shifts from CrossCorrelation stay
            // below this limit, and a must hold at least length samples.
            if (bi > b.Length-length)
            {
                throw new ArgumentException("Index plus length are larger than the length of the 2nd array.");
            }

            for (int i = 0; i < length; ++i)
            {
                y += a[i] * b[bi + i];
            }
            return y;
        }

        private static float ConvolutionCircularSequence(float[] a, float[] b, int i)
        {
            if (a.Length != b.Length)
            {
                throw new ArgumentException("Arrays must be of same length.");
            }

            float y = 0.0f;
            for (int j = Math.Max(0, i - b.Length); j < Math.Min(a.Length, i); ++j)
            {
                y += a[j] * b[i - j];
            }
            return y;
        }

        /// <summary>
        /// Auto-correlates a signal.
        /// </summary>
        public static SignalF AutoCorrelation(SignalF s)
        {
            SignalF mQuotient = s.CloneEmpty();
            mQuotient.Data = CrossCorrelation(s.Data, s.Data, s.Data.Length / 2);
            mQuotient.Invalidate();
            return mQuotient;
        }
    }
}
