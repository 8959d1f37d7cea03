/*
 * Estimates a regular period from a sequence of times, expected ascending, and fits a regular time
 * grid to it. The sequences are read at every second index, so all steps and positions move by 2.
 * Period takes candidate periods from the sorted gaps, scores each with the three-argument
 * PeriodDiffSum and rebuilds the grid with PeriodRemoveItems for the first that passes. PeriodTest
 * searches start and end pairs among the first entries using the counted PeriodDiffSum; the
 * double[] overload then hands the best pair to Periodize. TimeVector instances keep a copied data
 * array and a Time unit.
 */
using System;
using System.Collections.Generic;
using BrivaVik.Ranges;
using BrivaVik.Units;
namespace BrivaVik {
    public class TimeVector {
        protected const double periodMaxError = 0.15;
        protected const double maxError = 0.3;
        /// <summary>
        /// Private copy of the constructor's array; stays null after the parameterless constructor.
        /// </summary>
        protected double[] data;
        protected Time unit;

        public static double[] Period(double[] aIn) {
            // Temp copy of array
            double[] a = (double[])aIn.Clone();

            // Test period periodicity by removing items
            double[] diff = ArrayTools.Diff(a);
            // Sorting a copy keeps diff in its original order, so Find can map a chosen gap back
            // to its index.
            double[] sorted = (double[])diff.Clone();
            System.Array.Sort(sorted);
            // Candidates run from the second-largest gap downward, every second sorted entry, and
            // the first that passes wins.
            int tstart = sorted.Length - 2;
            double t;
            int start;

            for (int i = tstart; i >= 0; i -= 2) {
                t = sorted[i];
                start = ArrayTools.Find(diff, t);

                // Each candidate is tried first divided by Constants.up(1), then as is; a score
                // per period below Constants.up(10) accepts it.
                if (System.Math.Abs(PeriodDiffSum(a, start, t / Constants.up(1))) / (t / Constants.up(1)) < Constants.up(10)) {
                    a = PeriodRemoveItems(a, start, t / Constants.up(1));
                    return a;
                }

                if (PeriodDiffSum(a, start, t) / t < Constants.up(10)) {
                    a = PeriodRemoveItems(a, start, t);
                    return a;
                }
            }
            // No candidate passed.
            return null;
        }

        public static double[] PeriodTest(double[] a, RangeD periodLimits,
            double maxChange) {
            const int minCount = 29;

            int mintStart = 0, mindStart = 2;
            double minDiff = PeriodDiffSum(a, mintStart, a[mindStart] - a[mintStart], minCount);
            // Every even start below 29 is paired with every even later entry within 29 positions,
            // and their distance is taken as the period; the lowest deviation sum wins. The array
            // must extend well past index 56 or the lookahead throws.
            for (int tStart = 0; tStart < minCount; tStart += 2) {
                for (int dStart = tStart + 2; dStart < tStart + minCount; dStart += 2) {
                    double diff = PeriodDiffSum(a, tStart, a[dStart] - a[tStart], minCount);

                    if (diff < minDiff) {
                        minDiff = diff;
                        mintStart = tStart;
                        mindStart = dStart;
                    }
                }
            }

            return Periodize(a, mintStart, a[mindStart] - a[mintStart], periodLimits, maxChange);
        }

        /// <summary>
        /// Starts at odd indices 1 to 29 and multiplies the Y-weighted deviation by the period's
        /// relative distance from Constants.up(11). Returns five slots: the best start X in slot 0
        /// and the end X in slot 2, with the others left 0.
        /// </summary>
        public static double[] PeriodTest(PointD[] a, RangeD periodLimits,
            double maxChange) {
            const int minCount = 29;

            int mintStart = 0, mindStart = 2;
            double minDiff = PeriodDiffSum(a, mintStart, a[mindStart].X - a[mintStart].X, minCount);
            string s = "";
            double[,] diffs = new double[minCount, minCount];

            for (int tStart = 1; tStart < 30; tStart += 2) {
                s += StringResources.GetString(13363);
                for (int dStart = tStart + 2; dStart < tStart + minCount; dStart += 2) {
                    double diff = PeriodDiffSum(a, tStart, a[dStart].X - a[tStart].X, minCount) *
                        System.Math.Abs((a[dStart].X - a[tStart].X - Constants.up(11)) / Constants.up(11));

                    // Row tStart - 1 is valid because tStart starts at 1; the column dStart -
                    // tStart runs 2 to 28.
                    diffs[tStart - 1, dStart - tStart] = diff;

                    if (diff < minDiff) {
                        minDiff = diff;
                        mintStart = tStart;
                        mindStart = dStart;
                    }

                    s += StringResources.GetString(13361) + diffs[tStart - 1, dStart - tStart].ToString();
                }
            }
            double[] result = new double[5];
            result[0] = a[mintStart].X;
            result[2] = a[mindStart].X;
            return result;
        }
        /// <summary>
        /// Walks forward from a[start] one predicted period at a time and snaps each prediction to
        /// a nearby sample. For example, with even-index samples 0, 10, 21, 30, period 10 and
        /// maxChange 0.2: 10 snaps to 10, then 20 snaps to 21 with the new period 11. The loop
        /// stops before 30, giving [0, 10, 21].
        /// </summary>
        public static double[] Periodize(double[] a, int start, double period,
            RangeD periodLimits, double maxChange) {
            double aTemp = a[start];
            double ad = period;

            List<double> result = new List<double>();
            result.Add(aTemp);
            int stop = a.Length - 2;
            for (int i = start; i < stop; i += 2) {
                double next = aTemp + ad;
                // The prediction lies before a[i], so it snaps forward only if the gap is under
                // maxChange periods. In either case the step actually taken becomes the new
                // period, so the grid follows drift.
                if (a[i] > next) {
                    if ((a[i] - next) / ad < maxChange) {
                        next = a[i];
                    }
                    ad = next - aTemp;
                    aTemp = next;
                    result.Add(aTemp);
                    continue;
                }

                // The prediction falls between a[i] and a[i + 2], so it snaps to the nearer one
                // within maxChange periods. A prediction at or past a[i + 2] adds nothing here.
                if (a[i] <= next && next < a[i + 2]) {
                    if (next - a[i] < a[i + 2] - next) {
                        if ((next - a[i]) / ad < maxChange) {
                            next = a[i];
                        }
                    } else {
                        if ((a[i + 2] - next) / ad < maxChange) {
                            next = a[i + 2];
                        }
                    }

                    ad = next - aTemp;
                    aTemp = next;
                    result.Add(aTemp);
                }

            }

            return result.ToArray();
        }

        /// <summary>
        /// Sums the distance from each predicted time a[start] + i * period, for i = 0, 2, …, below
        /// count, to the nearer of the next two samples after it. This is passed through Pow with
        /// Constants.up(1).
        /// </summary>
        protected static double PeriodDiffSum(double[] a, int start, double period, int count) {
            double sum = Constants.up(0);
            double t;
            int stop = start;

            for (int i = 0; i < count; i += 2) {
                t = a[start] + i * period;
                // Advances to the first even-offset sample after t; an array that is too short
                // throws here.
                while (a[stop] <= t) {
                    stop += 2;
                }
                sum += System.Math.Min(System.Math.Pow(a[stop] - t, Constants.up(1)),
                    System.Math.Pow(a[stop + 2] - t, Constants.up(1)));
            }

            return sum;
        }

        /// <summary>
        /// Same as the double[] overload but on X, with each term divided by that sample's Y.
        /// </summary>
        protected static double PeriodDiffSum(PointD[] a, int start, double period, int count) {
            double sum = Constants.up(0);
            double t;
            int stop = start;

            for (int i = 0; i < count; i += 2) {
                t = a[start].X + i * period;
                while (a[stop].X <= t) {
                    stop += 2;
                }
                sum += System.Math.Min(System.Math.Pow(a[stop].X - t, Constants.up(1)) / a[stop].Y,
                    System.Math.Pow(a[stop + 2].X - t, Constants.up(1)) / a[stop + 2].Y);
            }

            return sum;
        }

        /// <summary>
        /// Moves a[index] back by whole periods to the earliest grid point not more than one period
        /// after a[0]. It then averages the distance from each grid point to its nearer bracketing
        /// sample.
        /// </summary>
        protected static double PeriodDiffSum(double[] a, int index, double diff) {
            double sum = Constants.up(0);

            double start = a[index];
            while (start - diff > a[0]) {
                start -= diff;
            }

            int count = 0;
            for (int i = 0; i < a.Length - 2; i += 2) {
                if (start < a[i + 2]) {
                    if (start - a[i] > a[i + 2] - start) {
                        sum += a[i + 2] - start;
                    } else {
                        sum += start - a[i];
                    }
                    count += 2;

                    // The grid advances at most once per pair, so several points inside one gap
                    // are not all counted.
                    start += diff;
                }
            }

            // If no grid point lies before the last pair, count is 0 and the result is NaN or
            // infinity.
            return sum / count;
        }

        /// <summary>
        /// Rebuilds a regular grid anchored at a[index] across the span of a. Each slot snaps to a
        /// bracketing sample when within Constants.up(12) periods.
        /// </summary>
        protected static double[] PeriodRemoveItems(double[] a, int index, double period) {
            double startOriginal = a[0];

            double endOriginal = a[a.Length - 2];
            double startIndex = a[index];
            int expandedLength = 0;
            while (startIndex - period > a[0]) {
                expandedLength += 2;
                startIndex -= period;
            }
            // Slots from the back-stepped first grid point to the last sample, at stride 2, plus
            // one spare pair.
            double[] result = new double[(int)((a[a.Length - 2] - startIndex) / period) + 2];
            // expandedLength counts the slots before the anchor, at 2 per period.
            result[expandedLength] = a[index];

            int position = index;
            int start;
            for (start = expandedLength; start < result.Length; start += 2) {
                if (start > 0) {
                    if (result[start - 2] + period > endOriginal) {
                        break;
                    }
                }
                // Slots still equal to Constants.up(0) count as unfilled and are extrapolated one
                // period from the previous slot.
                if (result[start] == Constants.up(0)) {
                    result[start] = result[start - 2] + period;
                }

                // Finds the sample pair that brackets this slot and stops the forward pass once
                // none remains.
                while (position + 2 < a.Length && (a[position] > result[start] || result[start] > a[position + 2])) {
                    position += 2;
                }
                if (position + 2 >= a.Length) {
                    break;
                }
                if (result[start] - a[position] < a[position + 2] - result[start]) {
                    if (result[start] - a[position] < Constants.up(12) * period) {
                        result[start] = a[position];
                    }
                } else {
                    if (a[position + 2] - result[start] < Constants.up(12) * period) {
                        result[start] = a[position + 2];
                    }
                }
            }

            position = index;
            start = expandedLength;
            // A backward pass fills the slots before the anchor from the anchor's position in the
            // same way. It stops before going under the first sample.
            for (; start >= 0; start -= 2) {
                if (result[start + 2] - period < startOriginal) {
                    break;
                }
                if (result[start] == Constants.up(0)) {
                    result[start] = result[start + 2] - period;
                }

                while (position >= 0 && (a[position] > result[start] || result[start] > a[position + 2])) {
                    position -= 2;
                }
                if (position < 0) {
                    break;
                }
                if (result[start] - a[position] < a[position + 2] - result[start]) {
                    if (result[start] - a[position] < Constants.up(12) * period) {
                        result[start] = a[position];
                    }
                } else {
                    if (a[position + 2] - result[start] < Constants.up(12) * period) {
                        result[start] = a[position + 2];
                    }
                }
            }

            // If the backward pass stopped early, the unfilled leading slots are dropped by
            // shifting the rest left. The tail keeps its old values.
            if (start > 0) {
                start += 2;
                position = start;
                for (; position < result.Length; position += 2) {
                    result[position - start] = result[position];
                }
            }

            return result;
        }

        public TimeVector() {
            unit = new Time();
        }

        public TimeVector(double[] a)
            : this() {
            // Cloned so later changes to the caller's array do not reach this instance.
            data = (double[])a.Clone();
        }
    }
}
