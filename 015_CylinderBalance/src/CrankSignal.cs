/*
 * Finds the gap left by missing teeth in a crank-wheel sensor signal and derives speed, tooth
 * layout and a tooth number for each crossing from it. GetInfo calls DetectCrossings to turn raw
 * samples into crossing sample indexes. It then calls FindIndex to find crossings that close an
 * unusually long interval. If no such gap is found, it inverts the input signal in place and tries
 * again, so the caller's signal can come back inverted.
 */
using System;
using System.Collections.Generic;
using TorleLia.BrivaVik.Core.Signals;
using BrivaVik;
using BrivaVik.Signals;

namespace Velbebex.Automotive.CrankSensor;

/// <summary>
/// CrankSignal class
/// </summary>
public static class CrankSignal
{
    public enum CrossingTypes
    {
        Positive,
        Negative,
        Both
    }

    /// <summary>
    /// Any exception during detection is replaced by a generic one, and fewer than two gaps or a
    /// speed above 10000 rpm also throws.
    /// </summary>
    public static CrankSignalInfo GetInfo(SignalS crankSignal)
    {
        // tempSignal supplies ScaleX and OffsetX for every time computed below.
        var tempSignal = crankSignal;
        var cs = new CrankSignalInfo();
        int[] crossings;
        int[] indexList;

        try
        {
            // The level is the raw value of physical zero, and the hysteresis is a fifth of the Y
            // range in raw units. A crossing within 0.1 ms of the last kept one is dropped, and
            // the sign of ScaleY picks the edge direction.
            crossings = DetectCrossings(crankSignal.Data, (short)(-crankSignal.OffsetY / crankSignal.ScaleY),
                (short)(crankSignal.RangeY.Length / 5 / crankSignal.ScaleY), (int)(1e-4 / crankSignal.ScaleX),
                crankSignal.ScaleY > 0 ? CrossingTypes.Negative : CrossingTypes.Positive);

            indexList = FindIndex(crossings);
            if (indexList == null)
            {
                // The copy is taken before Invert, so times use the scale and offset of the
                // uninverted signal.
                tempSignal = crankSignal.CloneWithGarbageCollection();
                crankSignal.Invert();

                // The retry uses a fixed hysteresis of 200 physical units instead of a fifth of
                // the range.
                crossings = DetectCrossings(crankSignal.Data, (short)(-crankSignal.OffsetY / crankSignal.ScaleY),
                    (short)(200 / crankSignal.ScaleY), (int)(1e-4 / crankSignal.ScaleX),
                    crankSignal.ScaleY > 0 ? CrossingTypes.Negative : CrossingTypes.Positive);
                indexList = FindIndex(crossings);
            }
        }
        catch (Exception)
        {
            throw new Exception("Cannot find the crank signal same crossing points");
        }

        if (indexList == null || indexList.Length == 0)
        {
            throw new Exception("The crank signal does not have any crossing points");
        }

        if (indexList.Length < 2)
        {
            throw new Exception("The number of crossings detected were insufficient for calculation.");
        }

        // calculating Rpm
        var rpm = 60 / ((crossings[indexList[1]] - crossings[indexList[0]]) * tempSignal.ScaleX);

        // rejecting rpm > 10000
        if (rpm > 10000)
        {
            throw new Exception("Sorry! This library is not designed for measuring so high RPM.");
        }

        // One revolution spans the first two gaps: 600 samples at ScaleX 1e-4 s give 0.06 s, so 60
        // / 0.06 = 1000 rpm.
        cs.Rpm = rpm;

        // calculating crossing time
        {
            var crossingTime = new double[crossings.Length];
            for (var i = 0; i < crossings.Length; i++)
            {
                crossingTime[i] = tempSignal.OffsetX + crossings[i] * tempSignal.ScaleX;
            }

            cs.CrossingTime = crossingTime;
        }

        // The gap interval over the following normal interval, rounded, minus one, gives the
        // missing teeth: a 30-sample gap after 10-sample teeth gives 3 - 1 = 2.
        cs.MissingToothCount =
            (int)Math.Round((crossings[indexList[0]] - crossings[indexList[0] - 1])
                / (float)(crossings[indexList[0] + 1] - crossings[indexList[0]])) - 1;

        // calculating ToothIndex
        cs.ToothCount = indexList[1] - indexList[0] + cs.MissingToothCount;

        // ToothCount is the crossings per revolution plus the missing teeth, e.g. 58 + 2 = 60.
        // Starting at N - indexList[0], where N is the real tooth count, makes the count reach 0
        // exactly at the first gap crossing: with N = 58 and indexList[0] = 5, the entries run
        // 53..57, then 0.
        var missingTooth = cs.ToothCount - cs.MissingToothCount - indexList[0];

        cs.ToothIndex = new int[crossings.Length];
        for (var i = 0; i < cs.ToothIndex.Length; i++)
        {
            cs.ToothIndex[i] = missingTooth;
            // Wrapping at the real tooth count gives the crossing after each later gap index 0 as
            // well, provided every revolution has the same number of crossings.
            missingTooth = (missingTooth + 1) % (cs.ToothCount - cs.MissingToothCount);
        }

        return cs;
    }

    /// <summary>
    /// Detects the crossings.
    /// </summary>
    /// <param name="values"> Array of signal values </param>
    /// <param name="value"> The crossing value for which the calculations are needed </param>
    /// <param name="threshold"> Threshold. </param>
    /// <param name="minDiff"> Minimum difference.  </param>
    /// <param name="type"> The crossing type to be detected. </param>
    /// <returns>
    /// The crossing indexes.
    /// </returns>
    public static int[] DetectCrossings(short[] values, short value, short threshold, int minDiff, CrossingTypes type)
    {
        // State 0 is armed inside the band, 1 is below value - threshold, and 3 (the default case)
        // is above value + threshold. Starting outside the band lets the first edge count without
        // passing through state 0.
        var state = 0;
        var results = new List<int>();

        if (values[0] < value - threshold)
        {
            state = 1;
        }

        if (values[0] > value + threshold)
        {
            state = 3;
        }

        for (var i = 0; i < values.Length; i++)
        {
            switch (state)
            {
                case 0:
                {
                    if (value - values[i] > threshold)
                    {
                        state = 1;
                    }
                    else if (values[i] - value > threshold)
                    {
                        state = 3;
                    }

                    break;
                }
                // The state returns to 0 even when the edge is not recorded, so the signal must
                // move a full threshold away again before the next edge counts.
                case 1:
                {
                    if (values[i] <= value)
                    {
                        break;
                    }

                    if (type == CrossingTypes.Positive || type == CrossingTypes.Both)
                    {
                        // The comparison is strict: with minDiff 10, a crossing at 110 after one
                        // at 100 is dropped and one at 111 is kept.
                        if (results.Count == 0 || results[results.Count - 1] + minDiff < i)
                        {
                            results.Add(i);
                        }
                    }

                    state = 0;
                    break;
                }
                case 2:
                {
                    break;
                }
                // Mirrors state 1 for a fall through value from above.
                default:
                {
                    if (values[i] >= value)
                    {
                        break;
                    }

                    if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                    {
                        if (results.Count == 0 || results[results.Count - 1] + minDiff < i)
                        {
                            results.Add(i);
                        }
                    }

                    state = 0;
                    break;
                }
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Returns null rather than an empty array when no gap exists, which makes GetInfo retry on the
    /// inverted signal.
    /// </summary>
    private static int[] FindIndex(int[] times)
    {
        var diff = ArrayTools.Diff(times);

        var missingTooth = new List<int>();

        for (var i = 0; i < diff.Length - 2; i++)
        {
            // An interval is a gap when it exceeds 1.6 times both neighbours. Intervals 10, 10,
            // 30, 10 match at i = 1 and store 3, the crossing that GetInfo treats as closing the
            // gap.
            if (diff[i + 1] > 1.6 * diff[i] && diff[i + 1] > 1.6 * diff[i + 2])
            {
                missingTooth.Add(i + 2);
            }
        }

        if (missingTooth.Count == 0)
        {
            return null;
        }

        return missingTooth.ToArray();
    }
}
