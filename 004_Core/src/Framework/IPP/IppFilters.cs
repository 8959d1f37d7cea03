/*
 * Builds FIR taps by sampling an ideal sinc response around the centre of the caller's array and
 * multiplying each tap by a window weight. Highpass, bandpass and bandstop are sums and
 * differences of lowpass responses from Ideal, and Design fills the array in place with them. With
 * normalise set, Normalise then scales every tap by the filter's response at one chosen frequency.
 * The array's length sets the number of taps, and its old contents are overwritten. ConvBiased
 * stands apart and computes a fixed-length window of a linear convolution.
 */
using System;
using Velbebex.Interfaces.Performance;

namespace Velbebex.Performance.IPP.Filters
{
    /// <summary>
    /// FIR filter design by the windowed ideal response (as ippsFIRGen*), and biased linear convolution (as ippsConvBiased), in managed code.
    /// The frequencies are relative to the sampling rate (0 .. 0.5). With <c>normalise</c> the taps are scaled to
    /// unit gain in the pass band: at 0 (lowpass, bandstop), at 0.5 (highpass) or at the band centre (bandpass, and
    /// highpass with an even number of taps, which has no gain at 0.5).
    /// </summary>
    public class IppFilters : IFilters
    {
        public void FIRGenLowpass(double relativeFrequency, double[] taps, WindowType windowType, bool normalise)
        {
            Design(taps, windowType, (n, m) => Ideal(relativeFrequency, n - m));
            if (normalise)
            {
                Normalise(taps, 0.0);
            }
        }

        public void FIRGenHighpass(double relativeFrequency, double[] taps, WindowType windowType, bool normalise)
        {
            // For an odd length, Ideal(0.5, t) is 1 at the centre and 0 at every other integer
            // offset. That makes it a unit impulse, so this is the impulse minus the lowpass.
            Design(taps, windowType, (n, m) => Ideal(0.5, n - m) - Ideal(relativeFrequency, n - m));
            if (normalise)
            {
                // For example, a cut-off of 0.2 with an even number of taps normalises at 0.35,
                // the middle of the pass band from 0.2 to 0.5.
                Normalise(taps, taps.Length % 2 == 0 ? (relativeFrequency + 0.5) / 2 : 0.5);
            }
        }

        public void FIRGenBandpass(double relativeLowFrequency, double relativeHighFrequency, double[] taps, WindowType windowType, bool normalise)
        {
            Design(taps, windowType, (n, m) => Ideal(relativeHighFrequency, n - m) - Ideal(relativeLowFrequency, n - m));
            if (normalise)
            {
                Normalise(taps, (relativeLowFrequency + relativeHighFrequency) / 2);
            }
        }

        public void FIRGenBandstop(double relativeLowFrequency, double relativeHighFrequency, double[] taps, WindowType windowType, bool normalise)
        {
            // The all-pass minus the part above the high edge plus the part below the low edge
            // leaves out only the band between the two edges.
            Design(taps, windowType, (n, m) => Ideal(0.5, n - m) - Ideal(relativeHighFrequency, n - m) + Ideal(relativeLowFrequency, n - m));
            if (normalise)
            {
                Normalise(taps, 0.0);
            }
        }

        public float[] ConvBiased(float[] src1, float[] src2, int lowLag)
        {
            if (src1 == null)
            {
                throw new ArgumentNullException(nameof(src1));
            }

            if (src2 == null)
            {
                throw new ArgumentNullException(nameof(src2));
            }

            // The output always has src1.Length samples. Lags that fall outside src2 add nothing.
            var result = new float[src1.Length];
            for (int k = 0; k < result.Length; k++)
            {
                double sum = 0;
                for (int n = 0; n < src1.Length; n++)
                {
                    // For example, src1 {1,2}, src2 {3,4} and lowLag 0 give {3, 4+6} = {3,10}.
                    // With lowLag 1 they give {4+6, 8} = {10,8}.
                    int j = k + lowLag - n;
                    if (j >= 0 && j < src2.Length)
                    {
                        // Products are summed in double and rounded to float only once per output
                        // sample.
                        sum += src1[n] * (double)src2[j];
                    }
                }

                result[k] = (float)sum;
            }

            return result;
        }

        /// <summary>The ideal lowpass response 2f·sinc(2f·t), t in samples from the centre.</summary>
        private static double Ideal(double frequency, double t)
        {
            if (t == 0)
            {
                // This is the limit of sin(2πft)/(πt) as t goes to 0, which avoids dividing by
                // zero at the centre tap.
                return 2 * frequency;
            }

            return Math.Sin(2 * Math.PI * frequency * t) / (Math.PI * t);
        }

        private static void Design(double[] taps, WindowType windowType, Func<int, double, double> ideal)
        {
            if (taps == null)
            {
                throw new ArgumentNullException(nameof(taps));
            }

            // For 5 taps the centre is 2, so t runs from −2 to 2. For 4 taps it is 1.5, so t runs
            // over ±0.5 and ±1.5 and never reaches 0.
            double centre = (taps.Length - 1) / 2.0;
            for (int n = 0; n < taps.Length; n++)
            {
                taps[n] = ideal(n, centre) * IntelIppWindowingFunctions.Weight(windowType, n, taps.Length);
            }
        }

        private static void Normalise(double[] taps, double frequency)
        {
            double re = 0, im = 0;
            for (int n = 0; n < taps.Length; n++)
            {
                // These sums evaluate the response Σ taps[n]·e^(−j2πfn) at the given frequency. At
                // 0 this is just the sum of the taps.
                re += taps[n] * Math.Cos(2 * Math.PI * frequency * n);
                im -= taps[n] * Math.Sin(2 * Math.PI * frequency * n);
            }

            double gain = Math.Sqrt(re * re + im * im);
            // A zero response leaves the taps unchanged rather than dividing by zero. For example,
            // taps {1,2,1} at frequency 0 have a gain of 4 and become {0.25,0.5,0.25}.
            if (gain > 0)
            {
                for (int n = 0; n < taps.Length; n++)
                {
                    taps[n] /= gain;
                }
            }
        }
    }
}
