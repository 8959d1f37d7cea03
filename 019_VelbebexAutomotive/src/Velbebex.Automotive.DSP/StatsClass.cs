/*
 * Static statistics helpers over float arrays: a value picked from sorted order, mean, standard
 * deviation, min/max, absolute values and moment-based distribution figures. Mean, standard
 * deviation and min/max are delegated to IMaths and ILevels services, resolved from SimpleIoC on
 * every call, so those services must be registered first. Ranges are passed as start and exclusive
 * end and handed on as start plus count (end - start).
 */
#region Using

using Velbebex.Interfaces.Performance;
using BrivaVik.Ranges;
using System;

#endregion

namespace Velbebex.Automotive.DSP
{
    public static class StatsClass
    {
        /// <summary>
        /// Sorts the caller's array in place, ascending, by selection sort (quadratic time), then
        /// returns the element at index len / 8. For example, a length of 16 returns the third
        /// smallest value (index 2). An empty array fails on data[0].
        /// </summary>
        public static float CalculateMediumValue(float[] data)
        {
            int poz = 0;
            int i;
            float val = 0;
            int len = data.Length;

            for (i = 0; i < len; i++)
            {
                poz = i;
                val = data[i];
                for (int j = i + 1; j < len; j++)
                {
                    if (data[j] < val)
                    {
                        poz = j;
                        val = data[j];
                    }
                }
                // Swaps the smallest remaining value into position i; when i is already the
                // smallest, poz equals i and the swap changes nothing.
                float aux = data[i];
                float aux2 = data[poz];
                data[i] = aux2;
                data[poz] = aux;
            }
            return data[len / 8];
        }

        public static float CalculateSD(float[] data, int start, int end)
        {
            var maths = SimpleIoC.Current.Resolve<IMaths>();
            return maths.StandardDeviation(start, end - start, data, true);

        }

        public static float CalculateMean(float[] data, int start, int end)
        {
            var maths = SimpleIoC.Current.Resolve<IMaths>();
            return maths.Mean(start, end - start, data);
        }

        /// <summary>
        /// Returns a new array of absolute values; the loop reads from values, so the input array
        /// is not written.
        /// </summary>
        public static float[] AbsData(float[] values)
        {
            int i;
            float[] output = new float[values.Length];
            Array.Copy(values, output, values.Length);
            for (i = 0; i < output.Length; i++)
            {
                output[i] = Math.Abs(values[i]);
            }
            return output;
        }

        /// <summary>
        /// Covers from start to the end of the array, so the count is Length - start.
        /// </summary>
        public static RangeD MinMax(float[] data, int start)
        {
            var levels = SimpleIoC.Current.Resolve<ILevels>();
            float min;
            float max;
            levels.MinMax(start, data.Length - start, data, out min, out max);
            return new RangeD(min, max);
        }

        public static void MinMax(float[] data, out float min, out float max, int start)
        {
            var levels = SimpleIoC.Current.Resolve<ILevels>();
            levels.MinMax(start, data.Length - start, data, out min, out max);
        }

        public static void CalculateDistributions(float[] data,
            out float average, out float standardDeviation, out float averageDeviation,
            out float variance, out float skew, out float curt)
        {
            // Runs over the whole array, start 0 to Length.
            CalculateDistributions(data, out average, out standardDeviation, out averageDeviation,
                out variance, out skew, out curt, 0, data.Length);
        }

        /// <summary>
        /// Makes two passes over [start, end): the mean first, then one loop summing the absolute
        /// deviation and the second, third and fourth powers of each deviation. Average deviation
        /// divides by n and variance by n - 1. Skew divides by n·variance·sd, and kurtosis divides
        /// by n·variance² and then subtracts 3. Example {1,2,3}: mean 2, averageDeviation 2/3,
        /// variance 1, sd 1, skew 0, curt 2/3 - 3 ≈ -2.33.
        /// </summary>
        public static void CalculateDistributions(float[] data,
            out float average, out float standardDeviation, out float averageDeviation,
            out float variance, out float skew, out float curt, int start, int end)
        {
            int j;
            float s, p;
            int n = end-start;
            // Fewer than two samples would make n - 1 zero in the variance division, so it throws.
            if (n <= 1)
                throw new Exception("n must be at least 2");
            averageDeviation = 0;

            /* First pass to get the data’s mean. */
            average = CalculateMean(data, start, end);

            /* Second pass to calculate the average deviation, variance, skewness, and
            kurtosis. */
            skew = variance = curt = 0;
            for (j = start; j < end; j++) {
                s = data[j] - average;
                averageDeviation += Math.Abs(s);
                p = s * s;                  // Second power
                variance += p;              // Variance
                p *= s;                     // Third power
                skew += p;                  // Skew
                p *= s;                     // Fourth power
                curt += p;                  // Curt
            }
            averageDeviation /= n;
            /* Put the pieces together according to the conventional definitions. */
            variance /= (n - 1);
            // Written as !(variance > 0) so a NaN variance throws too, not only zero; skew and
            // kurtosis would otherwise divide by it.
            if (!(variance > 0))
                throw new Exception("No skew/kurtosis when variance = 0 (in moment)");

            standardDeviation = (float)Math.Sqrt(variance);
            skew /= (n * variance * standardDeviation);
            curt = (float)(curt / (n * variance * variance) - 3.0);
        }
    }
}
