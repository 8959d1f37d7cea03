using System;
using System.Collections.Generic;
using BrivaVik.Ranges;

namespace BrivaVik;

public static partial class ArrayTools
{
    // The implementations that the static ArrayTools methods hand on to and that no other part holds.
    public partial class ArrayToolsImpl
    {
        public virtual RangeI[] InRange(sbyte[] a, RangeSB range) => Runs(a.Length, i => range.Includes(a[i]));

        public virtual RangeI[] InRange(byte[] a, RangeB range) => Runs(a.Length, i => range.Includes(a[i]));

        public virtual RangeI[] OutRange(short[] a, RangeS range) => Runs(a.Length, i => range.Excludes(a[i]));

        public virtual RangeI[] OutRange(int[] a, RangeI range) => Runs(a.Length, i => range.Excludes(a[i]));

        public virtual RangeI[] OutRange(double[] a, RangeD range) => Runs(a.Length, i => !range.Includes(a[i]));

        protected virtual double average(long[] a, int x0, int x1)
        {
            double sum = 0;
            for (int x = x0; x <= x1; x++)
                sum += a[x];
            return sum / (x1 - x0 + 1);
        }

        /// <summary>The runs of indices for which test holds, each inclusive at the start and exclusive at the end.</summary>
        private static RangeI[] Runs(int length, Func<int, bool> test)
        {
            int start = -1;
            List<RangeI> list = new();
            for (int i = 0; i < length; i++)
            {
                if (test(i))
                {
                    if (start < 0) start = i;
                }
                else if (start >= 0)
                {
                    list.Add(new RangeI(start, i));
                    start = -1;
                }
            }
            if (start >= 0) list.Add(new RangeI(start, length));
            return list.ToArray();
        }
    }
}
