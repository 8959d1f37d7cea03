/*
 * Array helpers for numeric and generic arrays: centered sliding averages, sums, medians and
 * sorting. The four SlidingAverage overloads share one running-sum scheme, and each returns a new
 * array the same length as the input. The Sum and Median overloads without bounds pass the full
 * inclusive range to their bounded forms. The protected sort methods reorder a short array in
 * place with a quicksort, using _sortPartition and _sortSwap.
 */
using System;
using System.Collections.Generic;

namespace BrivaVik
{
    public static partial class ArrayTools
    {
        public partial class ArrayToolsImpl
        {
            /// <summary>
            /// Averages a window that reaches (avgCount-1)/2 elements left and the remainder right
            /// of each index, so even counts lean right. A running sum is filled ahead, then each
            /// output divides by however many elements the clipped window holds. Example with
            /// avgCount 4 and length 6: the window is i-1..i+2, so out[0] is (a0+a1+a2)/3,
            /// out[1..3] divide by 4, out[4] is (a3+a4+a5)/3 and out[5] is (a4+a5)/2. Results use
            /// Math.Round with its default round-half-to-even, so 2.5 becomes 2.
            /// </summary>
            public virtual short[] SlidingAverage(short[] a, int avgCount)
            {
                // The left half is rounded down and the right half takes the rest, so the right
                // half is never shorter.
                int number = (avgCount - 1) / 2;
                int num = avgCount - 1 - number;
                short[] array = new short[a.Length];
                int num2 = 0;
                // Preloads a[0..num-1] so that the first output already has its right side summed.
                int i = -num;
                while (i < 0)
                {
                    num2 += a[i + num];
                    i++;
                }
                // Head: the left side is cut at index 0, so the divisor counts elements 0..i+num.
                while (i < number)
                {
                    num2 += a[i + num];
                    array[i] = (short)Math.Round((double)num2 / (double)(i + 1 + num));
                    i++;
                }
                // Full windows: add the new right element, average over avgCount, then drop the
                // leftmost element so the sum is ready for i+1.
                while (i < a.Length - num)
                {
                    num2 += a[i + num];
                    array[i] = (short)Math.Round((double)num2 / (double)avgCount);
                    num2 -= a[i - number];
                    i++;
                }
                // Tail: no right element is left to add, and the divisor counts elements
                // i-number..Length-1.
                while (i < a.Length)
                {
                    array[i] = (short)Math.Round((double)num2 / (double)(a.Length - i + number));
                    num2 -= a[i - number];
                    i++;
                }
                return array;
            }
            /// <summary>
            /// Same window and rounding as the short overload. The running sum is a long, so large
            /// int totals are held exactly before division.
            /// </summary>
            public virtual int[] SlidingAverage(int[] a, int avgCount)
            {
                int number = (avgCount - 1) / 2;
                int num = avgCount - 1 - number;
                int[] array = new int[a.Length];
                long num2 = 0L;
                int i = -num;
                while (i < 0)
                {
                    num2 += a[i + num];
                    i++;
                }
                while (i < number)
                {
                    num2 += a[i + num];
                    array[i] = (int)Math.Round((double)num2 / (double)(i + 1 + num));
                    i++;
                }
                while (i < a.Length - num)
                {
                    num2 += a[i + num];
                    array[i] = (int)Math.Round((double)num2 / (double)avgCount);
                    num2 -= a[i - number];
                    i++;
                }
                while (i < a.Length)
                {
                    array[i] = (int)Math.Round((double)num2 / (double)(a.Length - i + number));
                    num2 -= a[i - number];
                    i++;
                }
                return array;
            }
            /// <summary>
            /// Same window as the short overload. The sum is kept in double and the result is cast
            /// to float without rounding.
            /// </summary>
            public virtual float[] SlidingAverage(float[] a, int avgCount)
            {
                int number = (avgCount - 1) / 2;
                int num = avgCount - 1 - number;
                float[] array = new float[a.Length];
                double num2 = 0.0;
                int i = -num;
                while (i < 0)
                {
                    num2 += a[i + num];
                    i++;
                }
                while (i < number)
                {
                    num2 += a[i + num];
                    array[i] = (float)(num2 / (double)(i + 1 + num));
                    i++;
                }
                while (i < a.Length - num)
                {
                    num2 += a[i + num];
                    array[i] = (float)(num2 / (double)avgCount);
                    num2 -= a[i - number];
                    i++;
                }
                while (i < a.Length)
                {
                    array[i] = (float)(num2 / (double)(a.Length - i + number));
                    num2 -= a[i - number];
                    i++;
                }
                return array;
            }
            /// <summary>
            /// Same window as the other overloads, with no rounding. Only this overload rejects
            /// avgCount below 1.
            /// </summary>
            public virtual double[] SlidingAverage(double[] a, int avgCount)
            {
                if (avgCount < 1)
                {
                    throw new ArgumentOutOfRangeException("avgCount must equal or greater than 2");
                }
                int number = (avgCount - 1) / 2;
                int num = avgCount - 1 - number;
                double[] array = new double[a.Length];
                double num2 = 0.0;
                int i = -num;
                while (i < 0)
                {
                    num2 += a[i + num];
                    i++;
                }
                while (i < number)
                {
                    num2 += a[i + num];
                    array[i] = num2 / (double)(i + 1 + num);
                    i++;
                }
                while (i < a.Length - num)
                {
                    num2 += a[i + num];
                    array[i] = num2 / (double)avgCount;
                    num2 -= a[i - number];
                    i++;
                }
                while (i < a.Length)
                {
                    array[i] = num2 / (double)(a.Length - i + number);
                    num2 -= a[i - number];
                    i++;
                }
                return array;
            }
            /// <summary>
            /// An empty array gives x1 = -1, which is below x0, so the bounded overload throws.
            /// </summary>
            public virtual double Sum(short[] a)
            {
                return Sum(a, 0, a.Length - 1);
            }
            /// <summary>
            /// Adds a[x0] through a[x1] inclusive as doubles. It throws when the range is reversed
            /// or falls outside the array.
            /// </summary>
            public virtual double Sum(short[] a, int x0, int x1)
            {
                if (x1 < x0 || x1 >= a.Length || x0 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                double num = 0.0;
                for (int i = x0; i <= x1; i++)
                {
                    num += (double)a[i];
                }
                return num;
            }
            public virtual double Sum(int[] a)
            {
                return Sum(a, 0, a.Length - 1);
            }
            public virtual double Sum(int[] a, int x0, int x1)
            {
                if (x1 < x0 || x1 >= a.Length || x0 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                double num = 0.0;
                for (int i = x0; i <= x1; i++)
                {
                    num += (double)a[i];
                }
                return num;
            }
            public virtual double Sum(float[] a)
            {
                return Sum(a, 0, a.Length - 1);
            }
            public virtual double Sum(float[] a, int x0, int x1)
            {
                if (x1 < x0 || x1 >= a.Length || x0 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                double num = 0.0;
                for (int i = x0; i <= x1; i++)
                {
                    num += (double)a[i];
                }
                return num;
            }
            public virtual double Sum(double[] a)
            {
                return Sum(a, 0, a.Length - 1);
            }
            public virtual double Sum(double[] a, int x0, int x1)
            {
                if (x1 < x0 || x1 >= a.Length || x0 < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                double num = 0.0;
                for (int i = x0; i <= x1; i++)
                {
                    num += a[i];
                }
                return num;
            }
            /// <summary>
            /// Rejects null and empty input, then takes the median of the whole array.
            /// </summary>
            public virtual T Median<T>(T[] a)
            {
                if (a == null)
                {
                    throw new ArgumentNullException("a");
                }
                if (a.Length == 0)
                {
                    throw new ArgumentException("a must not be an empty array", "a");
                }
                return Median(a, 0, a.Length - 1);
            }
            /// <summary>
            /// Copies the inclusive range x0..x1 into a new array and sorts the copy, so the input
            /// keeps its order. Array.Sort uses the default comparer, so T must be comparable.
            /// </summary>
            public virtual T Median<T>(T[] a, int x0, int x1)
            {
                if (a == null)
                {
                    throw new ArgumentNullException("a");
                }
                if (a.Length == 0)
                {
                    throw new ArgumentException("a must not be an empty array", "a");
                }
                T[] array = new T[x1 - x0 + 1];
                int num = 0;
                for (int i = x0; i <= x1; i++)
                {
                    array[num++] = a[i];
                }
                Array.Sort(array);
                // For an even count this takes the lower of the two middle elements. For example,
                // x0 0 and x1 3 give index 1 of four sorted values.
                return array[(x1 - x0) / 2];
            }
            /// <summary>
            /// Sorts a list copy and then writes it back over the caller's array, so the array is
            /// reordered in place.
            /// </summary>
            public virtual void SortI<T>(T[] a, Comparison<T> comparison)
            {
                List<T> list = new List<T>(a);
                list.Sort(comparison);
                list.CopyTo(a);
            }
            /// <summary>
            /// Returns a new sorted array and leaves the input unchanged.
            /// </summary>
            public virtual T[] Sort<T>(T[] a, Comparison<T> comparison)
            {
                List<T> list = new List<T>(a);
                list.Sort(comparison);
                return list.ToArray();
            }
            protected virtual void sort(short[] a)
            {
                sort(a, 0, a.Length - 1);
            }
            /// <summary>
            /// Recursive quicksort over the inclusive range, using the middle index as the pivot.
            /// Ranges of zero or one element end the recursion.
            /// </summary>
            protected virtual void sort(short[] a, int x0, int x1)
            {
                if (x0 < x1)
                {
                    // x2 is the pivot's final slot, so neither recursive call includes it.
                    int x2 = _sortPartition(a, x0, x1, (x1 + x0) / 2);
                    sort(a, x0, x2 - 1);
                    sort(a, x2 + 1, x1);
                }
            }
            /// <summary>
            /// Moves the pivot value to x1 and gathers every element that is less than or equal to
            /// it at the front, starting from num. It then swaps the pivot into slot num and
            /// returns that index.
            /// </summary>
            protected virtual int _sortPartition(short[] a, int x0, int x1, int xPiv)
            {
                int num = x0;
                short num2 = a[xPiv];
                _sortSwap(a, xPiv, x1);
                for (int i = x0; i < x1; i++)
                {
                    if (a[i] <= num2)
                    {
                        _sortSwap(a, num, i);
                        num++;
                    }
                }
                _sortSwap(a, x1, num);
                return num;
            }
            protected virtual void _sortSwap(short[] a, int x0, int x1)
            {
                short num = a[x0];
                a[x0] = a[x1];
                a[x1] = num;
            }
            /// <summary>
            /// Sorts the whole double array by passing the full inclusive range to the range
            /// overload.
            /// </summary>
            protected virtual void sort(double[] a)
            {
                sort(a, 0, a.Length - 1);
            }
        }
    }
}
