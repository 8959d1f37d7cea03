/*
 * Finds contiguous runs of array indices whose values fall inside a given range (or, for OutRange,
 * outside it) and returns each run as an index range that ends one past the run's last index. Each
 * scan keeps one marker, start, which stays at -1 while no run is open. A qualifying element opens
 * a run, and the first element that fails the closing test closes it. A run still open when the
 * scan finishes closes at the scan's end. ForEach rewrites an array in place through a
 * caller-supplied function.
 */
using System.Collections.Generic;

namespace BrivaVik;

public static partial class ArrayTools
{
    /// <summary>
    /// Up and Down are aliases of Positive and Negative, and Both is their bitwise union (0x3), so
    /// a bit mask can test a value for either direction.
    /// </summary>
    [System.Flags]
    public enum CrossingTypes
    {
        Positive = 0x1,
        Negative = 0x2,
        Both = Positive | Negative,
        Up = Positive,
        Down = Negative,
    }

    /// <summary>
    /// Maps one element to its replacement; ForEach stores the returned value back into the same
    /// slot.
    /// </summary>
    public delegate T ForEachProcessFunction<T>(T value);

    public partial class ArrayToolsImpl
    {
        /// <summary>
        /// A run opens only when range.Includes is true but closes only when range.Excludes is
        /// true, so an element for which both tests are false keeps an open run going but cannot
        /// start one.
        /// </summary>
        public virtual Ranges.RangeI[] InRange(ushort[] a, Ranges.RangeUS range)
        {
            int start = -1;
            List<Ranges.RangeI> list = new();
            for (int i = 0; i < a.Length; i++)
            {
                if (start < 0)
                {
                    if (!range.Includes(a[i])) continue;
                    start = i;
                    continue;
                }
                if (start >= 0)
                {
                    // For a = {1, 5, 6, 2} and a range that includes 5 and 6 but excludes 1 and 2,
                    // the run opens at index 1 and closes at index 3, giving (1, 3).
                    if (!range.Excludes(a[i])) continue;
                    list.Add(new Ranges.RangeI(start, i));
                    start = -1;
                }
            }
            // A run that reaches the last element is closed at a.Length, so the high bound is one
            // past the run's last index in every case; an empty array yields an empty result.
            if (start >= 0) list.Add(new Ranges.RangeI(start, a.Length));
            return list.ToArray();
        }
        public virtual Ranges.RangeI[] InRange(int[] a, Ranges.RangeI range)
        {
            int start = -1;
            List<Ranges.RangeI> list = new();
            for (int i = 0; i < a.Length; i++)
            {
                if (start < 0)
                {
                    if (!range.Includes(a[i])) continue;
                    start = i;
                    continue;
                }
                if (start >= 0)
                {
                    if (!range.Excludes(a[i])) continue;
                    list.Add(new Ranges.RangeI(start, i));
                    start = -1;
                }
            }
            if (start >= 0) list.Add(new Ranges.RangeI(start, a.Length));
            return list.ToArray();
        }
        public virtual Ranges.RangeI[] InRange(float[] a, Ranges.RangeF range)
        {
            int start = -1;
            List<Ranges.RangeI> list = new();
            for (int i = 0; i < a.Length; i++)
            {
                if (start < 0)
                {
                    if (!range.Includes(a[i])) continue;
                    start = i;
                    continue;
                }
                if (start >= 0)
                {
                    if (!range.Excludes(a[i])) continue;
                    list.Add(new Ranges.RangeI(start, i));
                    start = -1;
                }
            }
            if (start >= 0) list.Add(new Ranges.RangeI(start, a.Length));
            return list.ToArray();
        }
        public virtual Ranges.RangeI[] InRange(double[] a, Ranges.RangeD range)
        {
            int start = -1;
            List<Ranges.RangeI> list = new();
            for (int i = 0; i < a.Length; i++)
            {
                if (start < 0)
                {
                    if (!range.Includes(a[i])) continue;
                    start = i;
                    continue;
                }
                if (start >= 0)
                {
                    if (!range.Excludes(a[i])) continue;
                    list.Add(new Ranges.RangeI(start, i));
                    start = -1;
                }
            }
            if (start >= 0) list.Add(new Ranges.RangeI(start, a.Length));
            return list.ToArray();
        }
        /// <summary>
        /// Here each element is itself a range: a run lasts while each element intersects rangeY
        /// and ends at the first element that does not.
        /// </summary>
        public virtual Ranges.RangeI[] InRange(Ranges.RangeS[] a, Ranges.RangeS rangeY)
        {
            int start = -1;
            List<Ranges.RangeI> list = new();
            for (int i = 0; i < a.Length; i++)
            {
                if (start < 0)
                {
                    if (!rangeY.Intersects(a[i])) continue;
                    start = i;
                    continue;
                }
                if (start >= 0)
                {
                    if (rangeY.Intersects(a[i])) continue;
                    list.Add(new Ranges.RangeI(start, i));
                    start = -1;
                }
            }
            if (start >= 0) list.Add(new Ranges.RangeI(start, a.Length));
            return list.ToArray();
        }
        /// <summary>
        /// Only indices rangeX.Low through rangeX.High - 1 are scanned, so rangeX must lie within
        /// a; a run still open at the end closes at rangeX.High rather than a.Length.
        /// </summary>
        public virtual Ranges.RangeI[] InRange(Ranges.RangeS[] a, Ranges.RangeS rangeY, Ranges.RangeI rangeX)
        {
            int start = -1;
            List<Ranges.RangeI> list = new();
            for (int i = rangeX.Low; i < rangeX.High; i++)
            {
                if (start < 0)
                {
                    if (!rangeY.Intersects(a[i])) continue;
                    start = i;
                    continue;
                }
                if (start >= 0)
                {
                    if (rangeY.Intersects(a[i])) continue;
                    list.Add(new Ranges.RangeI(start, i));
                    start = -1;
                }
            }
            if (start >= 0) list.Add(new Ranges.RangeI(start, rangeX.High));
            return list.ToArray();
        }

        /// <summary>
        /// This is the mirror of InRange: a run opens on an element the range excludes and closes
        /// on the first element it includes.
        /// </summary>
        public virtual Ranges.RangeI[] OutRange(float[] a, Ranges.RangeF range)
        {
            int start = -1;
            List<Ranges.RangeI> list = new();
            for (int i = 0; i < a.Length; i++)
            {
                if (start < 0)
                {
                    if (!range.Excludes(a[i])) continue;
                    start = i;
                    continue;
                }
                if (start >= 0)
                {
                    if (!range.Includes(a[i])) continue;
                    list.Add(new Ranges.RangeI(start, i));
                    start = -1;
                }
            }
            if (start >= 0) list.Add(new Ranges.RangeI(start, a.Length));
            return list.ToArray();
        }

        /// <summary>
        /// Overwrites each element of a in place with the result of process, in index order;
        /// nothing is returned.
        /// </summary>
        public virtual void ForEach<T>(T[] a, ForEachProcessFunction<T> process)
        {
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = process(a[i]);
            }
        }
    }
}
