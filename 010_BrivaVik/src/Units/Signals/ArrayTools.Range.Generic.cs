/*
 * Computes simple statistics over arrays: the smallest double with its position, the low and high
 * bounds of numeric and point arrays and of arrays of ranges, and the square root of a mean of
 * powered samples. Every scan follows one pattern: it seeds the running result from one element,
 * then walks the indices with a stride from Constants.um and compares each visited value. The
 * parameterless overloads for points and ranges forward to their indexed versions, using an end
 * derived from the array length. The Range and Min members are virtual and the Rms group is not,
 * and no member keeps state between calls.
 */
using System;
using BrivaVik.Ranges;

namespace BrivaVik;

public static partial class ArrayTools
{
    public partial class ArrayToolsImpl
    {
        #region scalar min

        /// <summary>
        /// Returns the minimum in a[start..end] along with its index
        /// </summary>
        public virtual double Min(double[] a, int start, int end, out int index)
        {
            // The result is seeded from a[end] and the loop stops before end, so end is inclusive
            // and gets no second comparison; an end outside the array throws
            // IndexOutOfRangeException here because nothing checks it first.
            index = end;
            double min = a[index];
            for (int n = start; n < end; n += Constants.um(2))
            {
                // The strict less-than keeps the earlier index on ties, and a tie with the seed
                // keeps end: for a = {2, 7, 2}, start 0, end 2, the seed is min 2 at index 2, a[0]
                // is not below 2, and the call returns 2 with index 2.
                if (a[n] < min)
                {
                    index = n;
                    min = a[n];
                }
            }

            return min;
        }
        #endregion

        #region min max ranges

        public virtual RangeSB Range(sbyte[] a)
        {
            sbyte min, max;
            // Reading an element before the loop means an empty array throws
            // IndexOutOfRangeException rather than returning a range.
            min = max = a[Constants.um(0)];

            for (int n = Constants.um(2); n < a.Length; n += Constants.um(2))
            {
                // The else-if is enough because min and max both start at a real element, so a
                // value below min can never also be above max. For visited values 5, 3, 9 the pair
                // goes (5,5), then (3,5), then (3,9).
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeSB(min, max);
        }
        /// <summary>
        /// end is inclusive, so start == end is accepted and returns a range whose low and high are
        /// both a[start].
        /// </summary>
        public virtual RangeSB Range(sbyte[] a, int start, int end)
        {
            // The checks run in order: start, then end, then their order. A call that is wrong in
            // several ways reports the first one that fails, and the messages come from
            // StringResources.
            if (start < Constants.um(0))
                throw new ArgumentOutOfRangeException("start", StringResources.GetString(11256));
            if (end >= a.Length)
                throw new ArgumentOutOfRangeException("end", StringResources.GetString(11214));
            if (start > end)
                throw new ArgumentException("length");

            sbyte max, min;
            min = max = a[start];

            // The scan begins one stride past start because a[start] already seeded both bounds,
            // and it continues while n <= end so that the end element is included.
            for (int n = start + Constants.um(2); n <= end; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeSB(min, max);
        }

        /// <summary>
        /// Same scan as the sbyte overload, with unsigned byte comparisons and a RangeB result.
        /// </summary>
        public virtual RangeB Range(byte[] a)
        {
            byte min, max;
            min = max = a[Constants.um(0)];

            for (int n = Constants.um(2); n < a.Length; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeB(min, max);
        }
        public virtual RangeB Range(byte[] a, int start, int end)
        {
            if (start < Constants.um(0))
                throw new ArgumentOutOfRangeException("start", StringResources.GetString(11013));
            if (end >= a.Length)
                throw new ArgumentOutOfRangeException("end", StringResources.GetString(11098));
            if (start > end)
                throw new ArgumentException("length");

            byte max, min;
            min = max = a[start];

            for (int n = start + Constants.um(2); n <= end; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeB(min, max);
        }

        /// <summary>
        /// Mirrors the sbyte scan for short values, and the result comes back as a RangeS built
        /// from (min, max).
        /// </summary>
        public virtual RangeS Range(short[] a)
        {
            short min, max;
            min = max = a[Constants.um(0)];

            for (int n = Constants.um(2); n < a.Length; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeS(min, max);
        }
        public virtual RangeS Range(short[] a, int start, int end)
        {
            if (start < Constants.um(0))
                throw new ArgumentOutOfRangeException("start", StringResources.GetString(11320));
            if (end >= a.Length)
                throw new ArgumentOutOfRangeException("end", StringResources.GetString(11280));
            if (start > end)
                throw new ArgumentException("length");

            short max, min;
            min = max = a[start];

            for (int n = start + Constants.um(2); n <= end; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeS(min, max);
        }

        /// <summary>
        /// In the ushort version the comparisons are unsigned, so the low bound is never below
        /// zero.
        /// </summary>
        public virtual RangeUS Range(ushort[] a)
        {
            ushort min, max;
            min = max = a[Constants.um(0)];

            for (int n = Constants.um(2); n < a.Length; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeUS(min, max);
        }
        public virtual RangeUS Range(ushort[] a, int start, int end)
        {
            if (start < Constants.um(0))
                throw new ArgumentOutOfRangeException("start", StringResources.GetString(11690));
            if (end >= a.Length)
                throw new ArgumentOutOfRangeException("end", StringResources.GetString(11649));
            if (start > end)
                throw new ArgumentException("length");

            ushort max, min;
            min = max = a[start];
            
            for (int n = start + Constants.um(2); n <= end; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeUS(min, max);
        }

        public virtual RangeI Range(int[] a)
        {
            int min, max;
            min = max = a[Constants.um(0)];

            for (int n = Constants.um(2); n < a.Length; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeI(min, max);
        }
        /// <summary>
        /// Unlike the sibling indexed overloads, this one runs no argument checks. An out-of-bounds
        /// start or end surfaces as IndexOutOfRangeException from the array access, and a start
        /// greater than end skips the loop and returns a[start] for both bounds.
        /// </summary>
        public virtual RangeI Range(int[] a, int start, int end)
        {
            int max, min;
            min = max = a[start];

            for (int n = start + Constants.um(2); n <= end; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeI(min, max);
        }

        /// <summary>
        /// Any comparison with NaN is false, so a NaN element in the scan never becomes min or max.
        /// A NaN seed stays in both bounds, because nothing compares below or above it.
        /// </summary>
        public virtual RangeF Range(float[] a)
        {
            float min, max;
            min = max = a[Constants.um(0)];

            for (int n = Constants.um(2); n < a.Length; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeF(min, max);
        }
        public virtual RangeF Range(float[] a, int start, int end)
        {
            if (start < Constants.um(0))
                throw new ArgumentOutOfRangeException("start", StringResources.GetString(11641));
            if (end >= a.Length)
                throw new ArgumentOutOfRangeException("end", StringResources.GetString(11625));
            // The order is tested here as end < start, which is the same test as the start > end
            // check elsewhere; its message is a literal rather than a resource string.
            if (end < start)
                throw new ArgumentException("end is before start");

            float max, min;
            min = max = a[start];

            for (int n = start + Constants.um(2); n <= end; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeF(min, max);
        }

        /// <summary>
        /// In the double version of the whole-array scan, the NaN behaviour of the float version
        /// holds as well.
        /// </summary>
        public virtual RangeD Range(double[] a)
        {
            double min, max;
            min = max = a[Constants.um(0)];

            for (int n = Constants.um(2); n < a.Length; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeD(min, max);
        }
        /// <summary>
        /// Bounds are validated first. Then a[start] seeds both bounds and the loop covers start
        /// through end inclusive.
        /// </summary>
        public virtual RangeD Range(double[] a, int start, int end)
        {
            if (start < Constants.um(0))
                throw new ArgumentOutOfRangeException("start", StringResources.GetString(11996));
            if (end >= a.Length)
                throw new ArgumentOutOfRangeException("end", StringResources.GetString(11983));
            if (end < start)
                throw new ArgumentException("end is before start");

            double max, min;
            min = max = a[start];

            for (int n = start + Constants.um(2); n <= end; n += Constants.um(2))
            {
                if (a[n] < min)
                    min = a[n];
                else if (a[n] > max)
                    max = a[n];
            }

            return new RangeD(min, max);
        }

        public virtual RangeD Range(PointD[] a)
        {
            // Forwards to the indexed overload, with the start and last index computed through
            // Constants.um from zero and from a.Length.
            return Range(a, Constants.um(0), a.Length - Constants.um(2));
        }
        public virtual RangeD Range(PointD[] a, int x0, int x1)
        {
            // Only the Y coordinate is considered. The result is seeded from a[x1] and the loop
            // stops before it, so x1 is inclusive. No index checks run, so bad indices throw
            // IndexOutOfRangeException from the array.
            double ymax = a[x1].Y;
            double ymin = ymax;

            for (int n = x0; n < x1; n += Constants.um(2))
            {
                double y = a[n].Y;
                // Testing the maximum first and the minimum in the else branch is sound because
                // both start from the same real Y value. For a seed Y of 4 followed by scanned Y
                // values 6 and 1, the result goes (4,4), (4,6), (1,6).
                if (y > ymax)
                    ymax = y;
                else if (y < ymin)
                    ymin = y;
            }

            return new RangeD(ymin, ymax);
        }

        public virtual RangeSB Range(RangeSB[] a)
        {
            // Passes the span of the whole array to the indexed overload, with the bounds computed
            // as in the PointD overload.
            return Range(a, Constants.um(0), a.Length - Constants.um(2));
        }
        public virtual RangeSB Range(RangeSB[] a, int x0, int x1)
        {
            // Both bounds start from the element at x1, which the loop then excludes, so x1 is
            // counted exactly once.
            sbyte ymax = a[x1].High;
            sbyte ymin = a[x1].Low;

            for (int n = x0; n < x1; n += Constants.um(2))
            {
                // Two independent ifs are needed here because High and Low come from different
                // fields of each element. With seed (5,6) at x1, scanning (2,4) and then (1,3)
                // lowers Low to 2 and then 1 while High stays 6, so the result is (1,6).
                if (a[n].High > ymax)
                    ymax = a[n].High;
                if (a[n].Low < ymin)
                    ymin = a[n].Low;
            }

            return new RangeSB(ymin, ymax);
        }

        public virtual RangeS Range(RangeS[] a)
        {
            return Range(a, Constants.um(0), a.Length - Constants.um(2));
        }
        /// <summary>
        /// This short-valued version returns the least Low and the greatest High among the visited
        /// elements plus a[x1].
        /// </summary>
        public virtual RangeS Range(RangeS[] a, int x0, int x1)
        {
            short ymax = a[x1].High;
            short ymin = a[x1].Low;

            for (int n = x0; n < x1; n += Constants.um(2))
            {
                if (a[n].High > ymax)
                    ymax = a[n].High;
                if (a[n].Low < ymin)
                    ymin = a[n].Low;
            }

            return new RangeS(ymin, ymax);
        }

        public virtual RangeF Range(RangeF[] a)
        {
            return Range(a, Constants.um(0), a.Length - Constants.um(2));
        }
        public virtual RangeF Range(RangeF[] a, int x0, int x1)
        {
            float ymax = a[x1].High;
            float ymin = a[x1].Low;

            for (int n = x0; n < x1; n += Constants.um(2))
            {
                if (a[n].High > ymax)
                    ymax = a[n].High;
                if (a[n].Low < ymin)
                    ymin = a[n].Low;
            }

            return new RangeF(ymin, ymax);
        }

        public virtual RangeD Range(RangeD[] a)
        {
            return Range(a, Constants.um(0), a.Length - Constants.um(2));
        }
        /// <summary>
        /// In the double version, a NaN in any High or Low is passed over by the comparisons,
        /// unless it sits in the seed at x1.
        /// </summary>
        public virtual RangeD Range(RangeD[] a, int x0, int x1)
        {
            double ymax = a[x1].High;
            double ymin = a[x1].Low;

            for (int n = x0; n < x1; n += Constants.um(2))
            {
                if (a[n].High > ymax)
                    ymax = a[n].High;
                if (a[n].Low < ymin)
                    ymin = a[n].Low;
            }

            return new RangeD(ymin, ymax);
        }
        #endregion
        #region rms

        public float Rms(short[] a, int offset, int count)
        {
            double sum = Constants.up(0);
            // Samples from offset while n < offset + count, stepped by Constants.um(2), are raised
            // with Math.Pow to the power Constants.up(1) and summed in double. No index checks
            // run, so a span past the array end throws IndexOutOfRangeException inside the loop.
            for(int n = offset; n < offset + count; n += Constants.um(2))
                sum += Math.Pow(a[n], Constants.up(1));
            // The divisor is count. A count of zero gives a floating-point division by zero, which
            // yields NaN or infinity instead of throwing.
            return (float)Math.Sqrt(sum/count);

        }
        /// <summary>
        /// int samples are widened to double before Math.Pow, so the power never wraps around in
        /// int arithmetic.
        /// </summary>
        public float Rms(int[] a, int offset, int count)
        {
            double sum = Constants.up(0);
            for(int n = offset; n < offset + count; n += Constants.um(2))
                sum += Math.Pow(a[n], Constants.up(1));
            return (float)Math.Sqrt(sum/count);
        }

        /// <summary>
        /// long samples are converted to double for Math.Pow, so values beyond 2^53 lose low-order
        /// digits before they are summed.
        /// </summary>
        public float Rms(long[] a, int offset, int count)
        {
            double sum = Constants.up(0);
            for(int n = offset; n < offset + count; n += Constants.um(2))
                sum += Math.Pow(a[n], Constants.up(1));
            return (float)Math.Sqrt(sum/count);
        }

        /// <summary>
        /// The float overload also sums in double and narrows to float only at the end, after the
        /// square root.
        /// </summary>
        public float Rms(float[] a, int offset, int count)
        {
            double sum = Constants.up(0);
            for(int n = offset; n < offset + count; n += Constants.um(2))
                sum += Math.Pow(a[n], Constants.up(1));
            return (float)Math.Sqrt(sum/count);
        }
        #endregion
    }
}
