/*
 * Repeatedly averages the list and drops the value farthest from the mean until every remaining
 * value lies within tolerance of it, then returns that mean. The caller's list is reordered and
 * shortened in place.
 */
using System;
using System.Collections.Generic;

namespace PropshaftBalancing.Analyser.NoPhase;

public static class NoPhaseResultAverager
{
    public static double CalculatePhaseAndMagnitudeStatistic(List<double> results, double tolerance)
    {
        ArgumentNullException.ThrowIfNull(results, nameof(results));
        double overall;
        while (!Stabilised(results, tolerance, out overall))
        {
            // Sorting by descending distance puts the worst outlier first; e.g. [1, 2, 10] with
            // tolerance 2 has mean 4.33, so 10 is removed, leaving mean 1.5.
            results.Sort((left, right) => Math.Abs(right - overall).CompareTo(Math.Abs(left - overall)));
            results.RemoveAt(0);
        }
        
        return overall;
    }

    private static bool Stabilised(List<double> results, double tolerance, out double overall)
    {
        overall = Average(results);
        foreach (var result in results)
        {
            if (Math.Abs(result - overall) > tolerance)
            {
                return false;
            }
        }
        
        return true;
    }

    private static double Average(List<double> results)
    {
        // An empty list averages to 0, which Stabilised then accepts, so the loop ends.
        if (results.Count == 0) return 0;

        double total = 0;
        foreach (var result in results)
        {
            total += result;
        }

        return total / results.Count;
    }
}
