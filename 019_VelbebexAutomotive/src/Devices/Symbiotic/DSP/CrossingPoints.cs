using Velbebex.Interfaces.Performance;

using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="CrossingPoints" />
/// </summary>
public class CrossingPoints
{
    /// <summary>
    /// The Crossings.
    /// </summary>
    /// <param name="signal">The signal<see cref="SignalF" />.</param>
    /// <returns>The <see cref="int[]" />.</returns>
    public static int[] Crossings(SignalF signal)
    {
        // All three levels come from the signal's own extremes, so a single outlier sample shifts
        // every threshold.
        double crossingPointHigh = CrossingPointHigh(signal, out double crossingPointLow, out double meanSignal);

        return Crossings(signal, crossingPointHigh, crossingPointLow, meanSignal);
    }

    /// <summary>
    /// The Crossings.
    /// </summary>
    /// <param name="signal">The signal<see cref="SignalF" />.</param>
    /// <param name="crossingPointHigh">The crossingPointHigh<see cref="double" />.</param>
    /// <param name="crossingPointLow">The crossingPointLow<see cref="double" />.</param>
    /// <param name="meanSignal">The meanSignal<see cref="double" />.</param>
    /// <returns>The <see cref="int[]" />.</returns>
    private static int[] Crossings(SignalF signal, double crossingPointHigh, double crossingPointLow, double meanSignal)
    {
        // A rising crossing counts only after some sample fell below the low level. A falling
        // crossing counts only after a sample rose above the high level. Each flag clears once its
        // crossing is recorded, so jitter around the midpoint adds nothing.
        List<int> list = [];
        bool previousValueLow = false, previousValueHigh = false;
        for (int i = 0; i < signal.Length; i++)
        {
            previousValueLow |= signal.Data[i] < crossingPointLow;

            // The index recorded is the first sample strictly past the midpoint, not past the high
            // or low level. Samples exactly on the midpoint change nothing.
            if (signal.Data[i] > meanSignal)
            {
                previousValueHigh |= signal.Data[i] > crossingPointHigh;
                if (previousValueLow)
                {
                    list.Add(i);
                    previousValueLow = false;
                }
            }
            else if (signal.Data[i] < meanSignal)
            {
                if (previousValueHigh)
                {
                    list.Add(i);
                    previousValueHigh = false;
                }
            }
        }

        return [.. list];
    }

    /// <summary>
    /// The CrossingPointHigh.
    /// </summary>
    /// <param name="signal">The signal<see cref="SignalF" />.</param>
    /// <param name="crossingPointLow">The crossingPointLow<see cref="double" />.</param>
    /// <param name="meanSignal">The meanSignal<see cref="double" />.</param>
    /// <returns>The <see cref="double" />.</returns>
    private static double CrossingPointHigh(SignalF signal, out double crossingPointLow, out double meanSignal)
    {
        // Both IMaths and ILevels must be registered with SimpleIoC before this runs.
        IMaths maths = SimpleIoC.Current.Resolve<IMaths>();

        ILevels levels = SimpleIoC.Current.Resolve<ILevels>();
        levels.MinMax(signal.Data, out float minSignal, out float maxSignal);

        // This is the midpoint of min and max rather than the arithmetic mean, though it is handed
        // back as meanSignal.
        float threshold = (maxSignal + minSignal) / 2f;

        float standardDeviation = maths.StandardDeviation(signal.Data);

        // The band is one standard deviation wide. For example, min 0, max 10 and deviation 4 give
        // low 3, midpoint 5 and high 7.
        crossingPointLow = threshold - standardDeviation / 2;

        meanSignal = threshold;

        return threshold + standardDeviation / 2;
    }
}
