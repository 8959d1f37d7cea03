namespace CylinderCompression.Analyser
{
    using System;

    /// <summary>
    /// Helpers the analyser uses on arrays of numbers.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>Differences between neighbouring values (one fewer than the values).</summary>
        public static double[] Diff(this double[] values)
        {
            var result = new double[Math.Max(0, values.Length - 1)];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = values[i + 1] - values[i];
            }

            return result;
        }

        /// <summary>Middle value (mean of the two middle values when the count is even).</summary>
        public static double Median(this double[] values)
        {
            var sorted = (double[])values.Clone();
            Array.Sort(sorted);
            int half = sorted.Length / 2;
            return sorted.Length % 2 == 1 ? sorted[half] : (sorted[half - 1] + sorted[half]) / 2;
        }

        /// <summary>Mean of the values.</summary>
        public static double Average(this double[] values)
        {
            double sum = 0;
            foreach (var v in values)
            {
                sum += v;
            }

            return sum / values.Length;
        }
    }
}
