using System.Collections.Generic;
using BrivaVik.Signals;

namespace Velbebex.Automotive;

/// <summary>
/// Class to detect peaks in a signal 
/// </summary>
public class SignalPeakDetector
{
    /// <summary>
    /// Detects the peaks in the specified signal above the specified threshold
    /// </summary>
    /// <param name="signal"> SignalF to be analysed </param>
    /// <param name="threshold"> Threshold above which the peaks are accepted </param>
    public static double[] Detect(SignalF signal, float threshold)
    {
        var points = new List<int>();
        var times = new List<double>();

        // Stops at Length - 2, so i + 1 is always valid and the last two samples are never tested.
        for (var i = 1; i < signal.Length - 2; i++)
        {
            if (signal.Data[i] <= threshold)
            {
                continue;
            }

            var dydxl = signal.Data[i] - signal.Data[i - 1];
            var dydxu = signal.Data[i + 1] - signal.Data[i];

            // A rise of at least 10 into the sample is required, and the next step must not rise
            // by more than 10.
            if (dydxl < 10 || dydxu > 10)
            {
                continue;
            }

            // If the previous sample was taken, this one is skipped, so a plateau yields one peak.
            if (!points.Contains(i - 1))
            {
                times.Add(signal.ConvertX(i));
                points.Add(i);
            }
        }

        return times.ToArray();

    }
}
