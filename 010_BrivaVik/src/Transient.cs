using System;
using System.Collections.Generic;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BrivaVik
{
    /// <summary>
    /// This class represents a transient, i.e. a event in the time domain which can be defined by start and end time and its amplitude.
    /// </summary>
    public class Transient : IComparable
    {
        /// <summary>
        /// beginning of the transient in x-direction
        /// </summary>
        public double start;
        /// <summary>
        /// end of the transient in x-direction
        /// </summary>
        public double end;
        /// <summary>
        /// transient amplitude
        /// </summary>
        public double amplitude;

        /// <summary>
        /// This method finds all positive and negetive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findTransients(SignalS s, float minDiff)
        {
            // The threshold is turned into raw counts and truncated toward zero. For example, 0.7
            // with ScaleY 0.25 gives 2, so only steps of 3 counts or more count as steep.
            return findTransients(s, (short)(minDiff / s.ScaleY));
        }

        /// <summary>
        /// This method finds all positive and negetive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findTransients(SignalS s, short minDiff)
        {
            int max = 0;
            bool posTrans = false;

            List<Transient> transList = new List<Transient>();

            // Only even indices are compared, each with the even sample two places before it; odd
            // indices are never read. With fewer than three samples the loop never runs and the
            // list stays empty. Results come out in ascending start order and never overlap,
            // because the scan only moves forward.
            for (int i = 2; i < s.Data.Length; i += 2)
            {
                int diff = Math.Abs(s.Data[i] - s.Data[i - 2]);
                if (diff > minDiff)
                {
                    Transient t = new Transient();
                    // The transient starts at the last sample before the first steep step, not at
                    // the first steep sample.
                    t.start = s.OffsetX + (double)(s.ScaleX * (i - 2));

                    max = s.Data[i];
                    // The direction is fixed by the first step. The run below may go on through
                    // steep steps of the other sign, but the extreme is tracked only in this first
                    // direction.
                    posTrans = (s.Data[i] - s.Data[i - 2]) > minDiff;
                    // Example with minDiff 20 and even samples 10, 40, 70, 75: the run covers
                    // 10→40→70 and stops at 75. That gives start at index 0, end at index 6 and
                    // amplitude 70 * ScaleY.
                    while (i < s.Data.Length && Math.Abs(s.Data[i] - s.Data[i - 2]) > minDiff)
                    {
                        if (posTrans)
                        {
                            max = Math.Max(max, s.Data[i]);
                        }
                        else
                        {
                            max = Math.Min(max, s.Data[i]);
                        }
                        // When the run stops, the outer loop steps past index i. That step was
                        // already found not steep, so no transient start is lost.
                        i += 2;
                    }

                    // The amplitude is the scaled level of the extreme sample, not the height of
                    // the jump.
                    t.amplitude = (double)(max * s.ScaleY);
                    // The end lies at the first sample that is no longer steep, or at Data.Length
                    // when the run reaches the end of the data.
                    t.end = (double)(s.OffsetX + (double)(s.ScaleX * i));

                    transList.Add(t);
                }
            }

            return transList;
        }

        /// <summary>
        /// This method finds all positive and negetive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <param name="maxCount">maximal count of returned transients</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findTransients(SignalS s, float minDiff, int maxCount)
        {
            // Same truncating conversion to raw counts as the overload without a limit.
            return findTransients(s, (short)(minDiff / s.ScaleY), maxCount);
        }

        /// <summary>
        /// This method finds all positive and negetive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <param name="maxCount">maximal count of returned transients</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findTransients(SignalS s, short minDiff, int maxCount)
        {
            int max = 0;
            bool posTrans = false;

            List<Transient> transList = new List<Transient>();

            for (int i = 2; i < s.Data.Length; i += 2)
            {
                int diff = Math.Abs(s.Data[i] - s.Data[i - 2]);
                if (diff > minDiff)
                {
                    Transient t = new Transient();
                    t.start = s.OffsetX + (double)(s.ScaleX * (i - 2));

                    max = s.Data[i];
                    posTrans = (s.Data[i] - s.Data[i - 2]) > minDiff;
                    // Same run logic as the overload without a limit.
                    while (i < s.Data.Length && Math.Abs(s.Data[i] - s.Data[i - 2]) > minDiff)
                    {
                        if (posTrans)
                        {
                            max = Math.Max(max, s.Data[i]);
                        }
                        else
                        {
                            max = Math.Min(max, s.Data[i]);
                        }
                        i += 2;
                    }
                    t.amplitude = (double)(max * s.ScaleY);
                    t.end = (double)(s.OffsetX + (double)(s.ScaleX * i));

                    transList.Add(t);
                    // The limit is checked only after adding, so a maxCount of zero or less still
                    // returns the first transient found.
                    if (transList.Count >= maxCount)
                    {
                        return transList;
                    }
                }
            }

            return transList;
        }

        /// <summary>
        /// This method finds all positive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findPosTransients(SignalS s, float minDiff)
        {
            return findPosTransients(s, (short)(minDiff / s.ScaleY));
        }

        /// <summary>
        /// This method finds all positive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findPosTransients(SignalS s, short minDiff)
        {
            int max = 0;

            List<Transient> transList = new List<Transient>();

            for (int i = 2; i < s.Data.Length; i += 2)
            {
                // The difference is signed, so only rising steps start a run, and any step that
                // does not rise by more than minDiff ends it.
                int diff = s.Data[i] - s.Data[i - 2];
                if (diff > minDiff)
                {
                    Transient t = new Transient();
                    t.start = s.OffsetX + (double)(s.ScaleX * (i - 2));

                    max = s.Data[i];
                    while (i < s.Data.Length && (s.Data[i] - s.Data[i - 2]) > minDiff)
                    {
                        max = Math.Max(max, s.Data[i]);

                        i += 2;
                    }

                    // The amplitude is the scaled highest level reached in the run.
                    t.amplitude = (double) (s.ScaleY * max);
                    t.end = s.OffsetX + (double)(s.ScaleX * i);

                    transList.Add(t);
                }
            }

            return transList;
        }

        /// <summary>
        /// This method finds all positive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <param name="maxCount">maximal count of returned transients</param>
        public static List<Transient> findPosTransients(SignalS s, float minDiff, int maxCount)
        {
            return findPosTransients(s, (short)(minDiff / s.ScaleY), maxCount);
        }

        /// <summary>
        /// This method finds all positive transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <param name="maxCount">maximal count of returned transients</param>
        public static List<Transient> findPosTransients(SignalS s, short minDiff, int maxCount)
        {
            int max = 0;

            List<Transient> transList = new List<Transient>();

            for (int i = 2; i < s.Data.Length; i += 2)
            {
                int diff = s.Data[i] - s.Data[i - 2];
                if (diff > minDiff)
                {
                    Transient t = new Transient();
                    t.start = s.OffsetX + (double)(s.ScaleX * (i - 2));

                    max = s.Data[i];
                    while (i < s.Data.Length && (s.Data[i] - s.Data[i - 2]) > minDiff)
                    {
                        max = Math.Max(max, s.Data[i]);

                        i += 2;
                    }

                    t.amplitude = (double)(s.ScaleY * max);
                    t.end = (double)(s.OffsetX + (double)(s.ScaleX * i));

                    transList.Add(t);
                    // As above, a maxCount of zero or less still yields one transient when any is
                    // found.
                    if (transList.Count >= maxCount)
                    {
                        return transList;
                    }
                }
            }

            return transList;
        }

        /// <summary>
        /// This method finds all negative transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findNegTransients(SignalS s, float minDiff)
        {
            // A negative threshold also truncates toward zero, e.g. -0.7 with ScaleY 0.25 gives
            // -2.
            return findNegTransients(s, (short)(minDiff / s.ScaleY));
        }

        /// <summary>
        /// This method finds all negative transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findNegTransients(SignalS s, short minDiff)
        {
            int min = 0;

            List<Transient> transList = new List<Transient>();

            for (int i = 2; i < s.Data.Length; i += 2)
            {
                int diff = s.Data[i] - s.Data[i - 2];
                // A step counts when its signed difference is below minDiff. A minDiff of -20
                // matches only drops of more than 20 counts, while a positive minDiff also matches
                // flat steps.
                if (diff < minDiff)
                {
                    Transient t = new Transient();
                    t.start = s.OffsetX + (double)(s.ScaleX * (i - 2));

                    min = s.Data[i];
                    while (i < s.Data.Length && (s.Data[i] - s.Data[i - 2]) < minDiff)
                    {
                        min = Math.Min(min, s.Data[i]);

                        i += 2;
                    }

                    // The amplitude is the scaled lowest level reached in the run.
                    t.amplitude = (double)(s.ScaleY * min);
                    t.end = s.OffsetX + (double)(s.ScaleX * i);

                    transList.Add(t);
                }
            }

            return transList;
        }

        /// <summary>
        /// This method finds all negative transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <param name="maxCount">maximal count of returned transients</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findNegTransients(SignalS s, float minDiff, int maxCount)
        {
            return findNegTransients(s, (short)(minDiff / s.ScaleY), maxCount);
        }

        /// <summary>
        /// This method finds all negative transients in a SignalS object.
        /// </summary>
        /// <param name="s">SignalS object to be examined</param>
        /// <param name="minDiff">difference in adjacent y channel values</param>
        /// <param name="maxCount">maximal count of returned transients</param>
        /// <returns>list of transient information</returns>
        public static List<Transient> findNegTransients(SignalS s, short minDiff, int maxCount)
        {
            int min = 0;

            List<Transient> transList = new List<Transient>();

            for (int i = 2; i < s.Data.Length; i += 2)
            {
                int diff = s.Data[i] - s.Data[i - 2];
                if (diff < minDiff)
                {
                    Transient t = new Transient();
                    t.start = s.OffsetX + (double)(s.ScaleX * (i - 2));

                    min = s.Data[i];
                    while (i < s.Data.Length && (s.Data[i] - s.Data[i - 2]) < minDiff)
                    {
                        min = Math.Min(min, s.Data[i]);

                        i += 2;
                    }

                    t.amplitude = (double)(s.ScaleY * min);
                    t.end = s.OffsetX + (double)(s.ScaleX * i);

                    transList.Add(t);
                    // As above, a maxCount of zero or less still yields one transient when any is
                    // found.
                    if (transList.Count >= maxCount)
                    {
                        return transList;
                    }
                }
            }

            return transList;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Transient()
        {
            start = 0.0;
            end = 0.0;
            amplitude = 0.0;
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public Transient(double start, double end, double amplitude) : this()
        {
            this.start = start;
            this.end = end;
            this.amplitude = amplitude;
        }

        /// <summary>
        /// This method compares two transients in order to sort them in ascending order.
        /// </summary>
        /// <param name="o">second transient</param>
        /// <returns>one of -1, 0, 1</returns>
        public int CompareTo(object o)
        {
            // A null argument is not a Transient, so it throws as well.
            if (o is Transient)
            {
                Transient t = (Transient)o;
                // Only start is compared, so transients with the same start sort as equal whatever
                // their end or amplitude.
                return this.start.CompareTo(t.start);
            }
            else
            {
                throw new ArgumentException("o is not a transient");
            }
        }

        /// <summary>
        /// This method returns a string of defined space units information.
        /// </summary>
        /// <returns>String object</returns>
        public override string ToString()
        {
            // Only start appears in the text; end and amplitude are left out.
            return StaticUnits.SIUnit.ToString(this.start);
        }
    }
}
