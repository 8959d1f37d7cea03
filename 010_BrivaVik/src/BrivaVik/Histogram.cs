/*
 * Builds histograms of a signal's sample values and returns them as SignalI signals whose X axis
 * runs over the input's Y values. The public Calculate overloads first dispatch on the concrete
 * signal type: SignalS, SignalF and SignalD are handled directly, and any other type is converted
 * to SignalS. They then dispatch on the calculation mode and hand off to a private CalculateNormal
 * or CalculateOverlapping variant. Each variant fills an int array of counts and sets ScaleX and
 * OffsetX so that a bin index maps back to input units. The scaling overloads run afterwards and
 * change only ScaleY and UnitY, never the counts.
 */
using System;
using System.Linq;
using System.Text;
using BrivaVik.Signals;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik
{
    public static class Histogram
    {
        /// <summary>
        /// Controls how the counts of a finished histogram are presented; the Calculate overloads
        /// apply it only through ScaleY and UnitY.
        /// </summary>
        public enum OutputScaling
        {
            Real,               // b unit scaled as a
            PercentageOfTotal,  // b unit scaled to percentage of total
            PercentageOfRange,  // b unit scaled to percentage of range
            /// <summary>
            /// Alias: Normalized has the same value as PercentageOfTotal, so it selects the same
            /// switch case.
            /// </summary>
            Normalized = PercentageOfTotal
        }

        public enum CalculationModes
        {
            Normal,             // 1 b unit to every bin inside range
            OverlappingBins,    // 2 b unit to a bin or 1b to 2 adjecent depending on position
            /// <summary>
            /// Alias: Samples has the same value as Normal, so every mode switch treats it exactly
            /// like Normal.
            /// </summary>
            Samples = Normal
        }

        /// <summary>
        /// Calculate histogram of signal, scales can be defined
        /// </summary>
        /// <param name="s">Input signal</param>
        /// <param name="scaling">Vertical axis scaling</param>
        /// <returns>Input signal converted to histogram as SignalI</returns>
        public static Signal Calculate(Signal s, OutputScaling scaling)
        {
            Signal res = Calculate(s);

            switch (scaling)
            {
                case OutputScaling.Real:
                    break;

                case OutputScaling.PercentageOfTotal:
                    // Each count c reads as c * 100 / s.Length percent of all samples, e.g. 200
                    // samples with a count of 30 read as 15%. An empty input gives an infinite
                    // scale, because 100.0 / 0 is +Infinity.
                    res.ScaleY = 100.0 / s.Length;
                    res.UnitY = StaticUnits.Percentage;
                    break;

                case OutputScaling.PercentageOfRange:
                    break;
            }

            return res;
        }
        /// <summary>
        /// Full-range histogram of short samples with one counter per entry of ArrayUnit.All, so no
        /// range or bin count is needed.
        /// </summary>
        public static Signal Calculate(SignalS s)
        {
            short[] d = s.Data;
            int[] histogram = null;
            int i;

            histogram = new int[ArrayUnit.All.Length];

            for (i = 0; i < d.Length; i++)
            {
                // The raw sample is shifted by ArrayUnit.All.Low so that the lowest value of that
                // range lands in slot 0. A sample outside that range would index outside the array
                // and throw.
                histogram[d[i] - ArrayUnit.All.Low]++;
            }

            // There is one X step per raw value, converted with the input's Y scale, and X starts
            // at the input-unit value of ArrayUnit.All.Low.
            return new SignalI(histogram){
                                            ScaleX = s.ScaleY,
                                            OffsetX = s.ConvertY((short)ArrayUnit.All.Low),
                                            ScaleY = 1,
                                            OffsetY = 0
                                        };
        }
        /// <summary>
        /// Signals that are not already SignalS are converted first, so this path always bins short
        /// data.
        /// </summary>
        public static Signal Calculate(Signal s)
        {
            if (s is SignalS) return Calculate((SignalS)s);
            return Calculate(SignalS.Convert(s));
        }


        /// <summary>
        /// Ranged histogram using the default Normal mode.
        /// </summary>
        public static Signal Calculate(Signal s, RangeD rangeY, int bins)
        {
            return Calculate(s, rangeY, bins, CalculationModes.Normal);
        }

        /// <summary>
        /// Calculate histogram of signal, scales can be defined
        /// </summary>
        /// <param name="s">Input signal</param>
        /// <param name="rangeY">Range of interest</param>
        /// <param name="bins">Bins to place</param>
        /// <param name="scaling">Vertical axis scaling</param>
        /// <param name="mode">Calculation mode, see CalculationModes</param>
        /// <returns>Input signal converted to histogram as SignalI</returns>
        public static Signal Calculate(Signal s, RangeD rangeY, int bins, CalculationModes mode, OutputScaling scaling)
        {
            Signal res = Calculate(s, rangeY, bins, mode);

            switch (scaling)
            {
                case OutputScaling.Real:
                    break;

                case OutputScaling.PercentageOfTotal:
                    // Percentages are of all s.Length samples, including those outside rangeY, so
                    // bars over a narrow range can sum to less than 100%. In OverlappingBins mode
                    // each in-range sample adds up to two counts, so the sum can reach 200%.
                    res.ScaleY = 100.0 / s.Length;
                    res.UnitY = StaticUnits.Percentage;
                    break;

                case OutputScaling.PercentageOfRange:
                    throw new NotSupportedException();
            }

            return res;
        }
        public static Signal Calculate(Signal s, RangeD rangeY, int bins, CalculationModes mode)
        {
            // Each known data type is binned in its own precision; any other signal type is
            // converted to SignalS and binned as shorts.
            if (s is SignalS) return Calculate((SignalS)s, rangeY, bins, mode);
            if (s is SignalF) return Calculate((SignalF)s, rangeY, bins, mode);
            if (s is SignalD) return Calculate((SignalD)s, rangeY, bins, mode);
            return Calculate(SignalS.Convert(s), rangeY, bins, mode);
        }

        /// <summary>
        /// Calculate histogram of signal, can be defined on and for how many bins
        /// </summary>
        /// <param name="s">Input signal</param>
        /// <param name="rangeY">Range of interest</param>
        /// <param name="bins">Bins to place</param>
        /// <returns>Input signal converted to histogram as SignalI</returns>
        public static Signal Calculate(SignalS s, RangeD rangeY, int bins)
        {
            // Without a mode argument, this overload always uses Normal binning.
            return CalculateNormal(s, rangeY, bins);
        }
        /// <summary>
        /// Calculate histogram of signal, all parameters can be defined
        /// </summary>
        /// <param name="s">Input signal</param>
        /// <param name="rangeY">Range of interest</param>
        /// <param name="bins">Bins to place</param>
        /// <param name="mode">Calculation mode, see CalculationModes</param>
        /// <returns>Input signal converted to histogram as SignalI</returns>
        public static Signal Calculate(SignalS s, RangeD rangeY, int bins, CalculationModes mode)
        {
            switch (mode)
            {
                case CalculationModes.Normal:
                    return CalculateNormal(s, rangeY, bins);

                case CalculationModes.OverlappingBins:
                    return CalculateOverlapping(s, rangeY, bins);

                default:
                    // Reached only by values outside the named members, such as an integer cast to
                    // CalculationModes.
                    throw new ArgumentException("Calculation mode " + mode.ToString() +" not supported", "mode");
            }
        }

        public static Signal Calculate(SignalF s, RangeD rangeY, int bins, CalculationModes mode)

        {
            switch (mode)
            {
                case CalculationModes.Normal:
                    return CalculateNormal(s, rangeY, bins);

                case CalculationModes.OverlappingBins:
                    return CalculateOverlapping(s, rangeY, bins);

                default:
                    throw new ArgumentException("Calculation mode " + mode.ToString() + " not supported", "mode");
            }
        }

        public static Signal Calculate(SignalD s, RangeD rangeY, int bins, CalculationModes mode)
        {
            switch (mode)
            {
                case CalculationModes.Normal:
                    return CalculateNormal(s, rangeY, bins);

                case CalculationModes.OverlappingBins:
                    return CalculateOverlapping(s, rangeY, bins);

                default:
                    throw new ArgumentException("Calculation mode " + mode.ToString() + " not supported", "mode");
            }
        }

        /// <summary>
        /// Normal binning of short samples: each sample inside the converted range adds one count
        /// to one of the bins slots, and samples outside the range are ignored.
        /// </summary>
        private static Signal CalculateNormal(SignalS s, RangeD rangeY, int bins)
        {
            // rangeY is converted into raw short units through the signal's own scaling, so the
            // range check and the offset below work on stored values.
            RangeS rangeS = s.ConvertY((RangeD)rangeY);
            short[] d = s.Data;
            int[] histogram = null;
            int i;
            short offset = rangeS.Low;

            histogram = new int[bins];

            for (i = 0; i < d.Length; i++)
            {
                if (rangeS.Includes(d[i]))
                {
                    // Integer arithmetic spreads Length + 1 raw values over bins slots. For
                    // example, with Low 0, Length + 1 = 100 and bins = 10, sample 57 gives 57 * 10
                    // / 100 = 5 after truncation.
                    histogram[(d[i] - offset) * bins / (rangeS.Length + 1)]++;
                }
            }

            // ScaleX is the width of one bin in input units: with ScaleY 0.5, Length + 1 = 100 and
            // bins = 10 it is 0.5 * 100 / 10 = 5.
            return new SignalI(histogram){
                                            ScaleX = s.ScaleY * (rangeS.Length + 1) / bins,
                                            OffsetX = s.OffsetY + s.ConvertY(offset),
                                            ScaleY = 1,
                                            OffsetY = 0
                                        };
        }

        /// <summary>
        /// Normal binning of float samples: rangeY is compared directly with the stored float
        /// values, with no unit conversion.
        /// </summary>
        private static Signal CalculateNormal(SignalF s, RangeD rangeY, int bins)
        {
            RangeF rangeF = (RangeF)rangeY;
            float[] d = s.Data;
            int[] histogram = null;
            int i;
            float offset = rangeF.Low;

            histogram = new int[bins];

            for (i = 0; i < d.Length; i++)
            {
                if (rangeF.Includes(d[i]))
                {
                    // The index is the covered fraction of the range times bins, truncated. A
                    // sample at exactly Low + Length computes bins, one past the end, so Math.Min
                    // folds it into the last bin. For example, with Low 0, Length 10 and 5 bins,
                    // sample 10 goes to bin 4 and sample 3.9 to bin 1.
                    histogram[Math.Min((int)((d[i] - offset) * bins / rangeF.Length), bins - 1)]++;
                }
            }

            // The bin width here is Length / bins, without the +1 used for shorts, which matches
            // the index formula above.
            return new SignalI(histogram)
            {
                ScaleX = s.ScaleY * rangeF.Length / bins,
                OffsetX = s.OffsetY + offset,
                ScaleY = 1,
                OffsetY = 0
            };
        }

        /// <summary>
        /// Same steps as the float version, on double data with rangeY used as given.
        /// </summary>
        private static Signal CalculateNormal(SignalD s, RangeD rangeY, int bins)
        {
            RangeD rangeD = rangeY;
            double[] d = s.Data;
            int[] histogram = null;
            int i;
            double offset = rangeD.Low;

            histogram = new int[bins];

            for (i = 0; i < d.Length; i++)
            {
                if (rangeD.Includes(d[i]))
                {
                    histogram[Math.Min((int)((d[i] - offset) * bins / rangeD.Length), bins - 1)]++;
                }
            }

            return new SignalI(histogram)
            {
                ScaleX = s.ScaleY * rangeD.Length / bins,
                OffsetX = s.OffsetY + offset,
                ScaleY = 1,
                OffsetY = 0
            };
        }

        /// <summary>
        /// Overlapping binning of short samples. The range is first clipped to the signal's
        /// TotalRangeY, then positions are computed on a grid twice as fine as bins. Each included
        /// sample adds one count to its nearest grid slot and one to the neighbour on the side
        /// where its exact position lies.
        /// </summary>
        private static Signal CalculateOverlapping(SignalS s, RangeD rangeY, int bins)
        {
            short[] d = s.Data;
            RangeS rangeS = s.ConvertY(s.TotalRangeY.Intersection(rangeY));
            //  Intersection of range of interest and visible range
            int[] histogram = null;
            int i, j1, j2;
            short offset = rangeS.Low;

            //  Scale up y with a factor of two

            histogram = new int[bins * 2 + 1];

            for (i = 0; i < d.Length; i++)
            {
                if (rangeS.Includes(d[i]))
                {
                    // Fractional position on the doubled grid, kept in float so the remainder
                    // survives. For example, with offset 0, Length + 1 = 100 and bins = 10, sample
                    // 37 gives 37 * 20 / 100 = 7.4.
                    float j = (d[i] - (float)offset) * bins * 2 / (rangeS.Length + 1);
                    // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                    j1 = (int)Math.Round(j);

                    // If rounding went down or was exact (j >= j1), the partner slot is j1 + 1;
                    // otherwise it is j1 - 1. So 7.4 counts into slots 7 and 8, and 7.6, which
                    // rounds to 8, also counts into 7 and 8.
                    j2 = j1 - 1;
                    if (j >= j1)
                    {
                        j2 = j1 + 1;
                    }

                    //  Deal bins
                    try
                    {
                        // Each index is checked on its own, so a sample near either end of the
                        // grid may add only one count.
                        if (j1 >= 0 && j1 < histogram.Length)
                        {
                            histogram[j1]++;
                        }
                        if (j2 >= 0 && j2 < histogram.Length)
                        {
                            histogram[j2]++;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // ScaleX spreads the Length + 1 raw values over bins * 2 - 1 steps, converted with the
            // input's Y scale.
            return new SignalI(histogram){
                                            ScaleX = s.ScaleY * (rangeS.Length + 1) / (bins * 2 - 1),
                                            OffsetX = s.OffsetY + s.ConvertY(offset),
                                            ScaleY = 1,
                                            OffsetY = 0
                                        };
        }
        /// <summary>
        /// Float variant of overlapping binning: rangeY is converted without clipping to the
        /// signal's range, and the result has bins * 2 - 1 slots.
        /// </summary>
        private static Signal CalculateOverlapping(SignalF s, RangeD rangeY, int bins)
        {
            float[] d = s.Data;
            RangeF rangeF = (RangeF)rangeY ;
            int[] histogram = null;
            int i, j1, j2;
            float offset = rangeF.Low;

            //  Scale up y with a factor of two
            histogram = new int[bins * 2 - 1];

            for (i = 0; i < d.Length; i++)
            {
                if (rangeF.Includes(d[i]))
                {
                    // Same doubled-grid position as for shorts, with Length + 1 as divisor. For
                    // example, with offset 0, Length 9 and bins 5, sample 4.4 gives 4.4 * 10 / 10
                    // = 4.4, which counts into slots 4 and 5.
                    float j = (d[i] - offset) * bins * 2 / (rangeF.Length + 1);
                    j1 = (int)Math.Round(j);

                    j2 = j1 - 1;
                    if (j >= j1)
                    {
                        j2 = j1 + 1;
                    }

                    //  Deal bins
                    try
                    {
                        if (j1 >= 0 && j1 < histogram.Length)
                        {
                            histogram[j1]++;
                        }
                        if (j2 >= 0 && j2 < histogram.Length)
                        {
                            histogram[j2]++;
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }

            return new SignalI(histogram)
            {
                ScaleX = s.ScaleY * (rangeF.Length + 1) / (bins * 2 - 1),
                OffsetX = s.OffsetY + offset,
                ScaleY = 1,
                OffsetY = 0
            };
        }

        /// <summary>
        /// Double variant, with the same steps as the float one.
        /// </summary>
        private static Signal CalculateOverlapping(SignalD s, RangeD rangeY, int bins)
        {
            double[] d = s.Data;
            RangeD rangeD = rangeY;
            int[] histogram = null;
            int i, j1, j2;
            double offset = rangeD.Low;

            //  Scale up y with a factor of two
            histogram = new int[bins * 2 - 1];

            for (i = 0; i < d.Length; i++)
            {
                if (rangeD.Includes(d[i]))
                {
                    // Computed in double, so the double overload of Math.Round applies; the
                    // halves-to-even rule and the neighbour choice match the float version.
                    double j = (d[i] - offset) * bins * 2 / (rangeD.Length + 1);
                    j1 = (int)Math.Round(j);

                    j2 = j1 - 1;
                    if (j >= j1)
                    {
                        j2 = j1 + 1;
                    }

                    //  Deal bins
                    try
                    {
                        if (j1 >= 0 && j1 < histogram.Length)
                        {
                            histogram[j1]++;
                        }
                        if (j2 >= 0 && j2 < histogram.Length)
                        {
                            histogram[j2]++;
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }

            return new SignalI(histogram)
            {
                ScaleX = s.ScaleY * (rangeD.Length + 1) / (bins * 2 - 1),
                OffsetX = s.OffsetY + offset,
                ScaleY = 1,
                OffsetY = 0
            };
        }
    }
}
