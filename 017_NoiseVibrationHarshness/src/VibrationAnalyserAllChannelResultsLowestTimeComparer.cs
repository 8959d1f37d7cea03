/*
 * Orders analyser results by their lowest time, ascending; null sorts before any non-null result
 * and two nulls compare equal, and Instance is one shared stateless comparer.
 */
using System;
using System.Collections.Generic;

namespace NoiseVibrationHarshness.AnalyserUnit;

public class VibrationAnalyserAllChannelResultsLowestTimeComparer : IComparer<VibrationAnalyserAllChannelResults>
{
    public static VibrationAnalyserAllChannelResultsLowestTimeComparer Instance { get; } = new VibrationAnalyserAllChannelResultsLowestTimeComparer();

    public int Compare(VibrationAnalyserAllChannelResults? x, VibrationAnalyserAllChannelResults? y)
    {
        if (x is null)
        {
            return y is null ? 0 : -1;
        }

        if (y is null)
        {
            return 1;
        }

        return x.GetLowestTime().CompareTo(y.GetLowestTime());
    }
}
