using System;
using System.Collections;
using Velbebex.Interfaces.Performance;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP
{
    /// <summary>
    /// Useful module of signal processing functions
    /// </summary>
    public class ProcessingFunctions
    {
        public static double PI2 { get { return 2.0 * Math.PI; } }

        /// <summary>
        /// Find for an OBD-II 8 Pulse per revolution signal the points at which the trigger occurs 
        /// eliminating the Top-Dead-Center and Bottom-Dead-Center Spikes
        /// </summary>
        /// <param name="trigIndex">Array of indexes into the signal at which the edges were captured</param>
        /// <returns>Array of indexes of interest</returns>
        public static int[] FindTriggerPointsOfInterest(int[] trigIndex)
        {
            // Fewer than eight indexes gives null rather than an empty array, so callers must
            // check for null.
            if (trigIndex.Length < 8)
            {
                return null;
            }

            var triggerPointsOfInterest = new ArrayList();

            // Compute average rev
            int average = 0;
            int count = 0;
            int iMaxRev = 0;
            // The gaps between neighbouring edges are summed, and integer division later truncates
            // the mean. Example: indexes 0, 10, 20, 35 give gaps 10, 10 and 15, so the sum is 35
            // and the average is 11.
            for (int i = 0; i < trigIndex.Length - 1; i++)
            {
                int numSamples = (trigIndex[i + 1] - trigIndex[i]);
                iMaxRev = Math.Max(iMaxRev, numSamples);
                average += numSamples;
                count++;
            }

            if (count == 0)
            {
                return null;
            }

            average = average / count;

            // Identify revs longer than the average
            for (int i = 0; i < trigIndex.Length - 1; i++)
            {
                int startPos = trigIndex[i];
                if ((trigIndex[i + 1] - startPos) > average)
                {
                    // This stores the position within trigIndex where a longer-than-average gap
                    // starts, not the sample index. In the example above, only position 2 is
                    // stored.
                    triggerPointsOfInterest.Add(i);
                }
            }

            return (int[])triggerPointsOfInterest.ToArray(typeof(int));
        }

        public static float[] AverageFilter(float[] data, int size)
        {
            var result = new float[data.Length];
            // The first and last size/2 outputs stay zero. Example: with size 5, the window runs
            // from i-2 to i+2 and the first filled output is i=2. An even size gives a window
            // offset one sample to the left.
            for (int i = size / 2; i < data.Length - size / 2; i++)
            {
                float sum = 0.0F;
                for (int j = -size / 2; j <= (size - 1) / 2; j++)
                {
                    sum += data[i + j];
                }

                result[i] = sum / size;
            }

            return result;
        }

        /// <summary>
        /// This uses the same window and zero edges as AverageFilter. The signal gets a new Data
        /// array after Invalidate, rather than being changed in place.
        /// </summary>
        public static void AverageFilterI(SignalF signal, int size)
        {
            var res = new float[signal.Length];
            for (int i = size / 2; i < signal.Length - size / 2; i++)
            {
                float sum = 0.0F;
                for (int j = -size / 2; j <= (size - 1) / 2; j++)
                {
                    sum += signal.Data[i + j];
                }
                res[i] = sum / size;
            }

            signal.Invalidate();
            signal.Data = res;
        }

        public static float[] Correlation(float[] src1, float[] src2)
        {
            float[] result = SimpleIoC.Current.Resolve<IFilters>().ConvBiased(src1, src2, 0);
            // Element 0 is overwritten with element 1, so the result must have at least two
            // elements.
            result[0] = result[1];
            return result;
        }

        /// <summary>
        /// Converts angle from radians to degrees according to 2pi = 360 degrees
        /// </summary>
        /// <param name="angle">Angle in radians</param>
        /// <returns>Angle in degrees</returns>
        public static double RadianToDegree(double angle)
        {
            // The result is normalised into the range (-180, 180].
            return CheckAngleDegrees(angle * (180.0 / Math.PI));
        }

        /// <summary>
        /// Checks that angle is greater than -180 and at most 180 degrees
        /// </summary>
        /// <param name="degrees">Angle in degrees</param>
        /// <returns>Angle in degrees</returns>
        public static double CheckAngleDegrees(double degrees)
        {
            while (degrees > 180.0F) degrees -= 360.0F;
            while (degrees <= -180.0F) degrees += 360.0F;
            // The result lies in (-180, 180]. For example, 540 becomes 180 and -180 becomes 180.
            // NaN is returned unchanged.
            return degrees;
        }

        /// <summary>
        /// Converts degrees to radians according to 2pi = 360 degrees
        /// </summary>
        /// <param name="rads">Angle in degrees</param>
        /// <returns>Angle in radians</returns>
        public static double DegreeToRadian(double rads)
        {
            // The float literal 180.0F widens to double, and the result is normalised into [0,
            // 2π).
            return CheckAngle(Math.PI * rads / 180.0F);
        }

        /// <summary>
        /// Checks angle is between 0 and 2pi radians
        /// </summary>
        /// <param name="angle">Angle in radians</param>
        /// <returns>Angle in radians</returns>
        public static double CheckAngle(double angle)
        {
            while (angle >= 360.0F * (Math.PI / 180.0F)) angle -= 360.0F * (Math.PI / 180.0F);
            while (angle < 0.0F) angle += 360.0F * (Math.PI / 180.0F);
            // The result lies in [0, 2π). For example, -π/2 becomes 3π/2.
            return angle;
        }

        /// <summary>
        /// Zero Crossings Counter:
        /// returns for the given signal values the number of positive going 
        /// transitions through the value, i.e., from left to right.
        /// 
        /// * dst (output) The pointer to the destination vector (must be 32-bit give or take).
        /// * length The data length (should be at least 2 sample elements).
        /// </summary>
        public static float ZeroCrossingsCounterIppZCR(float[] values, int length)
        {
            float count;
            // The count is returned as a float through the out parameter, and only the first
            // length values are passed on.
            SimpleIoC.Current.Resolve<ILevels>().ZeroCrossingIppZCR(values, length, out count);
            return count;
        }

        public static float PeakToPeak(float[] data)
        {
            float min, max;
            SimpleIoC.Current.Resolve<ILevels>().MinMax(data, out min, out max);
            return max - min;
        }

        public static float[] Decimate(float[] data, int ratio)
        {
            // The output length is Length / ratio, and leftover trailing samples are dropped.
            // Example: 10 samples with ratio 3 keep indexes 0, 3 and 6, and index 9 is lost. A
            // ratio of 0 throws DivideByZeroException.
            var decimalatedData = new float[data.Length / ratio];
            int length = data.Length % ratio;
            int j = 0;

            for (int i = 0; i < data.Length - length; i += ratio)
            {
                decimalatedData[j++] = data[i];
            }

            return decimalatedData;
        }

        /// <summary>
        /// Evaluate a polynomial expressed as coefficients in an array.
        /// </summary>
        /// <param name="x">x to evaluate at</param>
        /// <param name="coefficient">coefficients such that y = cn.x^n + c(n-1).x^(n-1)+...+c1.x+c0</param>
        /// <param name="n">Degree of polynomial</param>
        /// <returns>Solution</returns>
        public static double EvaluatePolynomial(double x, double[] coefficient, int n)
        {
            // This is Horner's scheme, where coefficient[0] multiplies x^n and coefficient[n] is
            // the constant term. The array needs n+1 entries. Example: {2, 3, 1} with n=2 and x=2
            // gives (2·2+3)·2+1 = 15.
            double y = coefficient[0];
            for (int i = 1; i <= n; ++i)
            {
                y = y * x + coefficient[i];
            }

            return y;
        }

        /// <summary>
        /// Filter routine to reduce potential for the SPLWeightings method to return a NaN 
        /// caused by tiny amplitudes being scaled by a weighting function's coefficients 
        /// being multiplied by a very small number that then cause the Math.Sqrt returns a NaN as
        /// the sum of numbers has been made the result of a small numbers difference of two large numbers.
        /// </summary>
        /// <param name="scaledAmplitude">Amplitude scaled by a weighting coefficient</param>
        /// <returns>Either the input value, or 0</returns>
        public static double FilterLessThanNanoValue(double scaledAmplitude)
        {
            // Every value below 1e-9, including any negative value, becomes 0. NaN is returned
            // unchanged.
            return scaledAmplitude < 1E-09 ? 0.0 : scaledAmplitude;
        }
    }
}
