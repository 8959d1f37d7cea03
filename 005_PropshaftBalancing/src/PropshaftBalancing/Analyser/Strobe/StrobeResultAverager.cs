using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.Strobe;

public static class StrobeResultAverager
{
    /// <summary>
    /// This averaging method is used instead of
    /// the vector averaged result calculation 
    /// from previous code versions because the
    /// variance of the averaged result from
    /// said method assumes the sample space to
    /// be distributed in 2D, when in reality
    /// the sample space only varies in magnitude
    /// and not phase. So the average, despite
    /// being a good estimate of the central
    /// tendency of the distribution, is
    /// spuriously high in its magnitude
    /// (as much as 20%).
    ///
    /// This function simply calculates the average
    /// of the magnitude of the sample,
    /// but because we know the samples come from
    /// a tight distribution of phases,
    /// we find an average phase which is
    /// within a certain tolerance.
    /// </summary>
    /// <param name="results"></param>
    /// <param name="tolerance">If sample is this far away
    /// from average phase, it is discounted</param>
    /// <returns></returns>
    public static Vector CalculatePhaseAndMagnitudeStatistic(List<Vector> results, double tolerance)
    {
        ArgumentNullException.ThrowIfNull(results);

        double phase;

        // Removes samples from the caller's list one at a time until all lie within tolerance. An
        // empty list averages to phase 0 and passes, so the loop ends.
        while (!CalculateAveragePhase(results, tolerance, out phase))
        {
            // sort by deviation from the average phase
            var averagePhase = Vector.PolarVector(phase, 1);
            // Descending sort, so index 0 is the sample farthest from the current average phase.
            results.Sort((x, y) => y.PhaseDifference(averagePhase).CompareTo(x.PhaseDifference(averagePhase)));

            // remove the protruding edge
            results.RemoveAt(0);
        }

        return Vector.PolarVector(phase, CalculateAverageMagnitude(results));
    }

    /// <summary>
    /// Returns average phase of sample
    /// as a complex vector average, and
    /// returns a boolean indicating
    /// that all samples fall within the
    /// specified tolerance.
    /// </summary>
    /// <param name="results"></param>
    /// <param name="tolerance"></param>
    /// <param name="phase"></param>
    /// <returns></returns>
    private static bool CalculateAveragePhase(List<Vector> results, double tolerance, out double phase)
    {
        phase = CalculateAveragePhase(results);

        foreach (var result in results)
        {
            // Tolerance is a fraction of a full turn. For example, 0.05 allows 2π × 0.05 = 0.314
            // rad.
            if (result.PhaseDifference(Vector.PolarVector(phase, 1)) > 2 * Math.PI * tolerance)
            {
                return false;
            }
        }

        return true;
    }

    private static double CalculateAveragePhase(List<Vector> results)
    {
        if (results.Count == 0)
        {
            return 0;
        }

        // Sums unit vectors, so magnitudes do not weight the phase and wrap-around is handled. For
        // example, 350° and 10° average to 0°, not 180°.
        double x = 0, y = 0;
        foreach (var sample in results)
        {
            x += Math.Cos(sample.Phase);
            y += Math.Sin(sample.Phase);
        }

        return ProcessingFunctions.CheckAngle(Math.Atan2(y, x));
    }

    private static double CalculateAverageMagnitude(List<Vector> results)
    {
        if (results.Count == 0)
        {
            return 0;
        }

        double magnitudeSum = 0;
        foreach (var sample in results)
        {
            magnitudeSum += sample.Magnitude;
        }

        // Plain mean of magnitudes, not the magnitude of the vector mean.
        return magnitudeSum / results.Count;
    }
}
