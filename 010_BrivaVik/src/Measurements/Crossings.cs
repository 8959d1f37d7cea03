/*
 * Finds the sample indices where a series passes a given level, and turns them into x positions
 * for signal objects. The array overloads run small state machines. The plain ones flip state
 * whenever a sample is strictly above or below the level. The threshold ones first require the
 * series to move more than a band away from the level, and they can drop crossings that follow the
 * last kept one too closely. The Signal overloads dispatch on runtime type, convert arguments to
 * sample units, swap direction when ScaleY is negative, call an array overload and map each index
 * to OffsetX + index * ScaleX.
 */
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace BrivaVik.Measurements
{
    public static class Crossings
    {
        /// <summary>
        /// State 0 means at or below value and 2 means above, seeded from a[0], so index 0 is never
        /// reported and an empty array throws IndexOutOfRangeException. A sample equal to value
        /// never changes state, so with value 5 the series 5, 5, 7 gives a positive crossing at
        /// index 2. Each reported index is the first sample strictly past the level.
        /// </summary>
        public static int[] Find(short[]          a, short value, CrossingTypes type)
        {            int last = 0;              List< int> v = new List<int>();
            if (a[0] > value) last = 2;
            for (int i = 0; i < a.Length; i++)
            {
                if (last == 0)
                {
                    if (a[i] > value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Positive) v.Add(i);
                        last = 2;
                    }
                }
                else if (last == 2)
                {
                    if (a[i] < value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Negative) v.Add(i);
                        last = 0;
                    }
                }
            }
            return v.ToArray();

        }
        /// <summary>
        /// State 0 is unarmed, 2 is armed after a sample more than thresholdY below value, and 5 is
        /// armed after one more than thresholdY above. An armed state reports when the series
        /// passes value itself and then drops back to 0, so the series must leave the band again
        /// before the next crossing can count.
        /// </summary>
        public static int[] Find(short[]          a, short value, short thresholdY, int thresholdX, CrossingTypes type)
        {            int last = 0;              List< int> v = new List<int>();
            // value - thresholdY and value + thresholdY are computed as int after promotion from
            // short, so they do not wrap at the short limits.
            if (a[0] < value - thresholdY) last = 2;
            if (a[0] > value + thresholdY) last = 5;
            for (int i = 0; i < a.Length; i++)
            {
                if (last == 0)
                {
                    if (value - a[i] > thresholdY) last = 2;
                    else if (a[i] - value > thresholdY) last = 5;
                }
                else if (last == 2)
                {
                    if (a[i] > value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            if (v.Count == 0 || v[v.Count - 1] + thresholdX < i) v.Add(i);
                        last = 0;
                    }
                }
                else if (last == 5)
                {
                    if (a[i] < value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Negative)
                            if (v.Count == 0 || v[v.Count - 1] + thresholdX < i) v.Add(i);
                        last = 0;
                    }
                }
            }
            return v.ToArray();

        }
        /// <summary>
        /// This is the same two-state search as the short overload, with a bool that is true while
        /// the series is above value.
        /// </summary>
        public static int[] Find(float[]          a, float value, CrossingTypes type)
        {            bool last = false;         List< int> v = new List<int>();
            if (a[0] > value) last = true;
            for (int i = 0; i < a.Length; i++)
            {
                if (!last)
                {
                    if (a[i] > value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Positive) v.Add(i);
                        last = true;
                    }
                }
                else
                {
                    if (a[i] < value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Negative) v.Add(i);
                        last = false;
                    }
                }
            }
            return v.ToArray();

        }
        /// <summary>
        /// Only range.Low through range.High inclusive is scanned, and the start state is seeded
        /// from a[range.Low], so that index is never reported. The returned indices are absolute
        /// positions in a, not offsets from range.Low.
        /// </summary>
        public static int[] Find(float[]          a, RangeI range, float value, CrossingTypes type)
        {            bool current = false;      List< int> v = new List<int>();
            if (a[range.Low] > value) current = true;
            for (int i = range.Low; i <= range.High; i++)
            {
                if (!current)
                {
                    if (a[i] > value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Positive) v.Add(i);
                        current = true;
                    }
                }
                else
                {
                    if (a[i] < value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Negative) v.Add(i);
                        current = false;
                    }
                }
            }
            return v.ToArray();

        }
        /// <summary>
        /// This is the same armed search as the short threshold overload, with states -1 unarmed, 0
        /// armed below and 2 armed above. Here thresholdX is the amplitude band in data units and
        /// thresholdY is the minimum index gap between kept crossings.
        /// </summary>
        public static int[] Find(float[]          a, float value,                     float thresholdX, int thresholdY, CrossingTypes type)
        {            int last = -1;             List< int> v = new List<int>();
            if (a[0] < value - thresholdX) last = 0;
            if (a[0] > value + thresholdX) last = 2;
            for (int i = 0; i < a.Length; i++)
            {
                if (last == -1)
                {
                    if (value - a[i] > thresholdX) last = 0;
                    else if (a[i] - value > thresholdX) last = 2;
                }
                else if (last == 0)
                {
                    if (a[i] > value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            if (v.Count == 0 || v[v.Count - 1] + thresholdY < i) v.Add(i);
                        last = -1;
                    }
                }
                else if (last == 2)
                {
                    if (a[i] < value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Negative)
                            if (v.Count == 0 || v[v.Count - 1] + thresholdY < i) v.Add(i);
                        last = -1;
                    }
                }
            }
            return v.ToArray();

        }
        /// <summary>
        /// This is the double counterpart of the plain float search, with the same seeding from
        /// a[0] and the same strict comparisons.
        /// </summary>
        public static int[] Find(double[]         a, double value, CrossingTypes type)
        {            bool last = false;         List< int> v = new List<int>();
            if (a[0] > value) last = true;
            for (int i = 0; i < a.Length; i++)
            {
                if (!last)
                {
                    if (a[i] > value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Positive) v.Add(i);
                        last = true;
                    }
                }
                else
                {
                    if (a[i] < value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Negative) v.Add(i);
                        last = false;
                    }
                }
            }
            return v.ToArray();

        }
        /// <summary>
        /// This is the double counterpart of the float threshold search: thresholdX is the
        /// amplitude band and thresholdY is the index gap.
        /// </summary>
        public static int[] Find(double[]         a, double value, double thresholdX, int thresholdY, CrossingTypes type)
        {            int last = -1;             List< int> v = new List<int>();
            if (a[0] < value - thresholdX) last = 0; //Начальное значение ниже порога
            if (a[0] > value + thresholdX) last = 2;
            for (int i = 0; i < a.Length; i++)
            {
                if (last == -1)
                {
                    if (value - a[i] > thresholdX) last = 0;
                    else if (a[i] - value > thresholdX) last = 2;
                }
                else if (last == 0)
                {
                    if (a[i] > value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            if (v.Count == 0 || v[v.Count - 1] + thresholdY < i) v.Add(i);
                        last = -1;
                    }
                }
                else if (last == 2)
                {
                    if (a[i] < value)
                    {
                        if (type == CrossingTypes.Both || type == CrossingTypes.Negative)
                            if (v.Count == 0 || v[v.Count - 1] + thresholdY < i) v.Add(i);
                        last = -1;
                    }
                }
            }
            return v.ToArray();

        }

        /// <summary>
        /// SignalS, SignalF and SignalD go to their own overloads. SignalI and any other type pass
        /// through SignalF.Convert first.
        /// </summary>
        public static double[] Find(Signal    s, double value, CrossingTypes type)
        {
            if (s is SignalS ss) return Find(ss, value, type);
            if (s is SignalI) return Find(SignalF.Convert(s), value, type);
            if (s is SignalF sf) return Find(sf, value, type);
            if (s is SignalD sd) return Find(sd, value, type);
            return Find(SignalF.Convert(s), value, type);
        }
        /// <summary>
        /// Only SignalF has a ranged overload, so every other type passes through SignalF.Convert
        /// before the search.
        /// </summary>
        public static double[] Find(Signal    s, RangeD rangeX, double value, CrossingTypes type)
        {
            if (s is SignalS) return Find(SignalF.Convert(s), rangeX, value, type);
            if (s is SignalI) return Find(SignalF.Convert(s), rangeX, value, type);
            if (s is SignalF sf) return Find(sf, rangeX, value, type);
            if (s is SignalD) return Find(SignalF.Convert(s), rangeX, value, type);
            return Find(SignalF.Convert(s), rangeX, value, type);
        }
        /// <summary>
        /// Arguments are passed by position. In the SignalS, SignalF and SignalD branches, this
        /// method's thresholdX therefore lands in the callee's amplitude-band slot and thresholdY
        /// in its minimum-spacing slot, measured in x units.
        /// </summary>
        public static double[] Find(Signal    s, double value, double thresholdX, double thresholdY, CrossingTypes type)
        {
            if (s is SignalS ss) return Find(ss, value, thresholdX, thresholdY, type);
            if (s is SignalI) return Find(SignalF.Convert(s), value, thresholdX, thresholdY, type);
            if (s is SignalF sf) return Find(sf, value, thresholdX, thresholdY, type);
            if (s is SignalD sd) return Find(sd, value, thresholdX, thresholdY, type);
            return Find(SignalF.Convert(s), value, thresholdX, thresholdY, type);
        }
        /// <summary>
        /// value goes through ConvertY before it is compared with the short Data. A negative ScaleY
        /// swaps Positive and Negative through Invert. Each x is the first sample past the level,
        /// not an interpolated point: OffsetX 2, ScaleX 0.5 and index 4 give 4.0.
        /// </summary>
        public static double[] Find(SignalS   s, double value, CrossingTypes type)
        {
            int[] indices = Find(s.Data, s.ConvertY(value), s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        public static double[] Find(SignalS   s, double value, double thresholdY,                               CrossingTypes type)
        {
            // The band becomes sample units as |thresholdY / ScaleY| rounded, so 0.5 with ScaleY
            // 0.01 gives 50. The gap is 0, and kept indices strictly increase, so v[last] + 0 < i
            // always holds and no crossing is dropped.
            int[] indices = Find(s.Data, s.ConvertY(value), (short)Math.Round(Math.Abs(thresholdY / s.ScaleY)), 0, s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        public static double[] Find(SignalS   s, double value, double thresholdY, double thresholdX,                 CrossingTypes type)
        {
            // The spacing in samples is Math.Round(thresholdX / ScaleX). For example, 0.01 with
            // ScaleX 0.001 gives 10, so the next kept crossing must be at least 11 indices after
            // the previous kept one.
            int[] indices = Find(s.Data, s.ConvertY(value), (short)Math.Round(Math.Abs(thresholdY / s.ScaleY)), (int)Math.Round(thresholdX / s.ScaleX), s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        /// <summary>
        /// value is compared with Data directly as a float, without any y conversion; ScaleY only
        /// decides the direction swap.
        /// </summary>
        public static double[] Find(SignalF   s, double value, CrossingTypes type)
        {
            int[] indices = Find(s.Data, (float)value, s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        public static double[] Find(SignalF   s, RangeD rangeX, double value, CrossingTypes type)
        {
            // A rangeX outside s.RangeX throws ArgumentOutOfRangeException before any data is
            // read, and UnwrapC runs before Data is used.
            if (!s.RangeX.Includes(rangeX)) throw new ArgumentOutOfRangeException(nameof(rangeX));
            s.UnwrapC();

            // The x range becomes an index range by subtracting OffsetX, dividing by ScaleX and
            // rounding. For example, OffsetX 1, ScaleX 0.01 and rangeX 1.5 to 2.0 give indices 50
            // to 100.
            int[] indices = Find(s.Data, RangeI.Round((rangeX-s.OffsetX) /s.ScaleX), (float)value, s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        public static double[] Find(SignalF   s, double value,                               double thresholdY, CrossingTypes type)
        {
            // The band is passed in the same units as Data without scaling. The gap is 0, so
            // nothing is dropped for spacing.
            int[] indices = Find(s.Data, (float)value, (float)thresholdY, 0, s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        public static double[] Find(SignalF   s, double value, double thresholdY, double thresholdX, CrossingTypes type)
        {
            // The spacing is truncated with an int cast rather than rounded. So 0.0019 over ScaleX
            // 0.001 gives 1 sample, where the SignalS overload's Math.Round gives 2.
            int[] indices = Find(s.Data, (float)value, (float)thresholdY, (int)(thresholdX / s.ScaleX), s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        public static double[] Find(SignalD   s, double value, CrossingTypes type)
        {
            // The double data and value are passed straight through; only the direction may be
            // swapped by a negative ScaleY.
            int[] indices = Find(s.Data, value, s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }
        public static double[] Find(SignalD   s, double value, double thresholdX, double thresholdY, CrossingTypes type)
        {
            // thresholdX is used unscaled as the amplitude band, while thresholdY divided by
            // ScaleX and truncated becomes the index gap.
            int[] indices = Find(s.Data, value, thresholdX, (int)(thresholdY / s.ScaleX), s.ScaleY < 0 ? Invert(type) : type);
            double[] result = new double[indices.Length];
            for (int i = 0; i < result.Length; i++)
                result[i] = s.OffsetX + indices[i] * s.ScaleX;
            return result;
        }



        /// <summary>
        /// Both maps to itself and Positive and Negative swap; any other CrossingTypes value throws
        /// ArgumentException.
        /// </summary>
        private static CrossingTypes Invert(CrossingTypes a)
        {
            switch (a)
            {
                case CrossingTypes.Both:     return CrossingTypes.Both;
                case CrossingTypes.Positive:         return CrossingTypes.Negative;
                case CrossingTypes.Negative:         return CrossingTypes.Positive;
                default: throw new ArgumentException();
            }
        }

    }

}
