/*
 * Combines several sampled signals into one whose every sample is the largest value any input
 * holds at that position.
 */
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class PeakMathOperation : IMultiSignalMathOperation
    {
        public Signal PerformMath(IEnumerable<Signal> signals)
        {
            var signalS = signals.Cast<SignalS>();
            // With zero or one signal the input itself (or null) is returned, not a copy.
            if (signalS.Count() <= 1)
                return signalS.FirstOrDefault();

            var firstSignal = signalS.First();
            var result = (SignalS)firstSignal.CloneEmpty();
            // Output length follows the first signal; extra samples in longer signals are dropped.
            result.Data = new short[firstSignal.Data.Length];
            for (var index = 0; index < result.Data.Length; index++)
            {
                short maxValue = Int16.MinValue;
                foreach (var signal in signalS)
                    if (signal.Data.Length > index)
                        maxValue = Math.Max(maxValue, signal.Data[index]);
                result.Data[index] = maxValue;
            }
            result.Invalidate();
            return result;
        }
    }
}
