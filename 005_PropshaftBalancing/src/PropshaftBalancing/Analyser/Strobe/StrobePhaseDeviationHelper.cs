/*
 * Decides whether a phase signal should be retried with a positive offset. It spikes the first
 * sample far above the range and checks whether the square-wave high level then exceeds the
 * original mean. Any failure returns false.
 */
using BrivaVik.Measurements;
using BrivaVik.Signals;

namespace PropshaftBalancing.Analyser.Strobe;

internal sealed class StrobePhaseDeviationHelper
{
    public static bool ShouldRetrySampleByMakingOffsetPositive(SignalF phase)
    {
        try
        {
            var data = SignalF.Convert(phase);
            if (data == null || data.RangeY.Length < 1)
            {
                return false;
            }

            var mean = data.Data.Average();
            // The mean is taken before this spike, so it reflects the unmodified data.
            data.Data[0] = (float)(data.RangeY.High * 361);
            data.Invalidate();

            try
            {
                return SquareWave.GetRange(SignalF.Convert(data)).High > mean;
            }
            catch (ArgumentException ex)
            {
                Velbebex.Common.Tracer.WriteExceptionAsWarning(ex, true);
            }
        }
        catch (Exception ex)
        {
            Velbebex.Common.Tracer.WriteException(ex, true);
        }

        return false;
    }
}
