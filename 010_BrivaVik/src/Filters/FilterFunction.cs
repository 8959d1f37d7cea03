/*
 * Builds sampled Butterworth-style frequency-response curves as arrays, either through static low-
 * and high-pass helpers or through a FilterFunction instance. An instance stores kind, type, order
 * and cutoff, and converts the cutoff to a fraction of Nyquist before calling a helper. Each array
 * index is a frequency bin, and the cutoff falls at bin length × relFreq.
 */
using System;

namespace BrivaVik.Filters
{
    public class FilterFunction
    {
        public enum ButterworthKind
        {
            LowPass
        }

        /// <summary>
        /// Set once by the constructor and read by ToArrayF and ToArrayD.
        /// </summary>
        ButterworthKind function;
        FilterKind type;
        double frequency;
        int order;

        public static float[] ButterWorthLowPassF(int length, double relFreq, int order)
        {
            float[] ret = new float[length];
            // Each value is f0^n / (f0^n + x^n) with n = 2·order, that is 1 / (1 + (x/f0)^n): 1 at
            // bin 0 and 0.5 at the cutoff bin. Example: length 100, relFreq 0.2 and order 2 give
            // f0 = 20, so bin 40 yields 1/(1+16) ≈ 0.059.
            int n = order * 2;
            float f0 = (float)((double)length * relFreq);
            float f0x = (float)Math.Pow(f0, n);
            for (int x = 0; x < length; x++)
            {
                float xx = (float)Math.Pow(x, n);
                ret[x] = f0x / (f0x + xx);
            }
            return ret;
        }

        public static double[] ButterWorthLowPassD(int length, double relFreq, int order)
        {
            double[] ret = new double[length];
            int n = order * 2;
            double f0 = (double)length * relFreq;
            float f0x = (float)Math.Pow(f0, n);
            for (int x = 0; x < length; x++)
            {
                float xx = (float)Math.Pow(x, n);
                ret[x] = f0x / (f0x + xx);
            }
            return ret;
        }

        public static float[] ButterWorthHighPassF(int length, double relFreq, int order)
        {
            float[] ret = new float[length];
            int n = order * 2;
            double f0 = (double)length * relFreq;
            float f0x = (float)Math.Pow(f0, n);
            for (int x = 0; x < length; x++)
            {
                float xx = (float)Math.Pow(x, n);
                // High-pass values are the complement of the low-pass ones, x^n / (x^n + f0^n), so
                // bin 0 gives 0 and the cutoff bin gives 0.5.
                ret[x] = xx / (xx + f0x);
            }
            return ret;
        }

        public static double[] ButterWorthHighPassD(int length, double relFreq, int order)
        {
            double[] ret = new double[length];
            int n = order * 2;
            double f0 = (double)length * relFreq;
            double f0x = Math.Pow(f0, n);
            for (int x = 0; x < length; x++)
            {
                double xx = Math.Pow(x, n);
                ret[x] = xx / (xx + f0x);
            }
            return ret;
        }

        public FilterFunction(ButterworthKind function, FilterKind type, int order, double frequency)
        {
            this.function = function;
            this.type = type;
            this.frequency = frequency;
            this.order = order;
        }

        public float[] ToArrayF(int length, double nyquist)
        {
            if(function == ButterworthKind.LowPass)
            {
                if(type == FilterKind.LowPass)
                {
                    // frequency / nyquist maps the cutoff onto an array spanning 0 to Nyquist:
                    // 6000 over 24000 with length 512 puts the cutoff at bin 128.
                    return ButterWorthLowPassF(length, frequency / nyquist, order);
                }
            }
            // Only the low-pass Butterworth with a LowPass filter kind is built; any other
            // FilterKind throws NotSupportedException.
            throw new NotSupportedException();
        }

        public double[] ToArrayD(int length, double nyquist)
        {
            if (function == ButterworthKind.LowPass)
            {
                if (type == FilterKind.LowPass)
                {
                    return ButterWorthLowPassD(length, frequency / nyquist, order);
                }
            }
            throw new NotSupportedException();
        }
    }
}
