/*
 * Runs FIR filters block by block and computes a radix-2 real forward FFT, all in double
 * arithmetic. The three FIR state classes differ only in element types: each wraps its arrays in
 * delegates and passes them to its own FirCore, which keeps the taps and the delay line from one
 * call to the next. Until Alloc is called the taps are empty, so Run writes zeros. FFT32State
 * stores the order and the scaling flag in Alloc and checks them in Forward. Forward bit-reverses
 * the input, runs the butterflies in place and writes the first N/2 + 1 bins.
 */
using System;
using Velbebex.Interfaces.Performance;

namespace Velbebex.Performance.IPP.Filters.States
{
    /// <summary>
    /// A direct-form FIR filter: y[n] = Σ taps[k]·x[n−k]. The delay line holds the inputs before the
    /// block (delayLine[k] = x[−1−k], zero at first) and is carried from one <c>Run</c> to the next.
    /// </summary>
    public class FirCore
    {
        private double[] taps = System.Array.Empty<double>();
        /// <summary>
        /// Holds one past input per tap, but Run only reads the first taps.Length − 1 slots,
        /// because k − n − 1 is at most taps.Length − 2.
        /// </summary>
        private double[] history = System.Array.Empty<double>();

        public void Alloc(double[] coefficients)
        {
            // Clone copies the taps, so later changes to the caller's array do not change the
            // filter.
            taps = (double[])(coefficients ?? throw new ArgumentNullException(nameof(coefficients))).Clone();
            history = new double[taps.Length];
        }

        public void SetDelayLine(Func<int, double> delayLine, int length)
        {
            // Clearing first means a shorter delay line leaves the older slots at zero; values
            // beyond the tap count are ignored.
            System.Array.Clear(history, 0, history.Length);
            for (int k = 0; k < Math.Min(length, history.Length); k++)
            {
                history[k] = delayLine(k);
            }
        }

        public void Run(int length, Func<int, double> src, Action<int, double> dst)
        {
            for (int n = 0; n < length; n++)
            {
                double sum = 0;
                for (int k = 0; k < taps.Length; k++)
                {
                    // Inputs from before the block come from history; with 3 taps at n = 0 and k =
                    // 2 this reads history[1], the sample two steps back.
                    sum += taps[k] * (n - k >= 0 ? src(n - k) : history[k - n - 1]);
                }

                dst(n, sum);
            }

            // The new history goes into a fresh array because it is built from the old one. With 3
            // slots and a block of 2 it becomes {x[1], x[0], old history[0]}. src is read again
            // here, so it must still hold the block.
            var next = new double[history.Length];
            for (int k = 0; k < next.Length; k++)
            {
                next[k] = k < length ? src(length - 1 - k) : history[k - length];
            }

            history = next;
        }
    }

    public class FIR32State : IFIR32State
    {
        private readonly FirCore core = new FirCore();

        public void Alloc(float[] taps)
        {
            core.Alloc(System.Array.ConvertAll(taps ?? throw new ArgumentNullException(nameof(taps)), t => (double)t));
        }

        public void Run(float[] src, float[] dst)
        {
            // Only min(src.Length, dst.Length) samples are filtered; the rest of dst is left
            // untouched.
            core.Run(Math.Min(src.Length, dst.Length), n => src[n], (n, y) => dst[n] = (float)y);
        }

        public void SetDelayLine(float[] delayLine)
        {
            core.SetDelayLine(k => delayLine[k], delayLine.Length);
        }

        public void Dispose()
        {
        }
    }

    public class FIR64State : IFIR64State
    {
        private readonly FirCore core = new FirCore();

        public void Alloc(double[] taps)
        {
            core.Alloc(taps);
        }

        public void Run(double[] src, double[] dst)
        {
            core.Run(Math.Min(src.Length, dst.Length), n => src[n], (n, y) => dst[n] = y);
        }

        public void SetDelayLine(double[] delayLine)
        {
            core.SetDelayLine(k => delayLine[k], delayLine.Length);
        }

        public void Dispose()
        {
        }
    }

    public class FIR6432State : IFIR6432State
    {
        private readonly FirCore core = new FirCore();

        public void Alloc(double[] taps)
        {
            core.Alloc(taps);
        }

        public void Run(float[] src, float[] dst)
        {
            core.Run(Math.Min(src.Length, dst.Length), n => src[n], (n, y) => dst[n] = (float)y);
        }

        public void SetDelayLine(float[] delayLine)
        {
            core.SetDelayLine(k => delayLine[k], delayLine.Length);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A real forward FFT of 2^order points (radix 2), giving the half spectrum X[0 .. N/2] (CCS format).
    /// </summary>
    public class FFT32State : IFFT32State
    {
        /// <summary>
        /// A value of −1 means Alloc has not been called; Forward checks for it.
        /// </summary>
        private int order = -1;
        private IppsFFTFlagArgs flag;

        public void Alloc(int order, IppsFFTFlagArgs flag, IppHintAlgorithm hint)
        {
            // The upper bound keeps 1 << order within a positive int.
            if (order < 0 || order > 30)
            {
                throw new ArgumentOutOfRangeException(nameof(order));
            }

            this.order = order;
            this.flag = flag;
        }

        public void Forward(float[] src, Ipp32fc[] dst)
        {
            if (order < 0)
            {
                throw new InvalidOperationException("Alloc was not called.");
            }

            int length = 1 << order;
            if (src == null || src.Length < length)
            {
                throw new ArgumentException("The source holds fewer than 2^order values.", nameof(src));
            }

            if (dst == null || dst.Length < length / 2 + 1)
            {
                throw new ArgumentException("The destination holds fewer than 2^(order-1) + 1 values.", nameof(dst));
            }

            var re = new double[length];
            var im = new double[length];
            for (int i = 0; i < length; i++)
            {
                // The bit-reversal permutation lets the in-place butterflies leave the result in
                // natural order. With order 3, input 1 (001) goes to slot 4 (100).
                re[ReverseBits(i, order)] = src[i];
            }

            for (int size = 2; size <= length; size <<= 1)
            {
                // Each pass merges pairs of size/2-point transforms; the negative angle gives the
                // forward kernel e^(−2πik/size).
                double angle = -2 * Math.PI / size;
                for (int start = 0; start < length; start += size)
                {
                    for (int k = 0; k < size / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = start + k, b = a + size / 2;
                        double tr = wr * re[b] - wi * im[b];
                        double ti = wr * im[b] + wi * re[b];
                        re[b] = re[a] - tr;
                        im[b] = im[a] - ti;
                        re[a] += tr;
                        im[a] += ti;
                    }
                }
            }

            // Any flag other than IPP_FFT_DIV_FWD_BY_N leaves the output unscaled.
            double scale = flag == IppsFFTFlagArgs.IPP_FFT_DIV_FWD_BY_N ? 1.0 / length : 1.0;
            // For real input the bins above N/2 mirror the lower ones as conjugates, so 8 points
            // give 5 bins.
            for (int i = 0; i <= length / 2; i++)
            {
                dst[i] = new Ipp32fc((float)(re[i] * scale), (float)(im[i] * scale));
            }
        }

        private static int ReverseBits(int value, int bits)
        {
            int result = 0;
            for (int i = 0; i < bits; i++)
            {
                // Each pass shifts in the next bit from the low end of value, so 6 (110) with 3
                // bits becomes 3 (011).
                result = (result << 1) | ((value >> i) & 1);
            }

            return result;
        }

        public void Dispose()
        {
        }
    }
}
