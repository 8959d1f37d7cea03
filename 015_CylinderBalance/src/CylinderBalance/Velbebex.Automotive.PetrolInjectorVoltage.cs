/*
 * Finds injector event times in a petrol injector voltage trace. It low-pass filters and negates
 * the signal, then detects peaks above half the maximum. Last, it keeps only events whose
 * following gap stays close to the next one.
 */
using System;
using BrivaVik.Signals;
using BrivaVik.Filters;
using System.Collections.Generic;
using BrivaVik.Ranges;

namespace Velbebex.Automotive
{
    public static class PetrolInjectorVoltage
    {
        public static double[] GetEvents(SignalS signal, int cylinderCount)
        {
            SignalF x = SignalF.Convert(signal);

            if (signal.RangeY.Length < 1.0f)
                throw new NoTriggerFoundException(TriggerTypes.Falling);

            // Filter spikes < the firing order
            FilterF lpf = FilterF.LowPass(2.0f / cylinderCount, .1f / x.ScaleX);
            // Seeding the delay line with the first sample starts the filter at the signal's level
            // instead of zero, which avoids an opening transient.
            lpf.ClearDelayLine(x.Data[0]);
            x = lpf.Run(x);

            // Negating turns the low-going parts of the voltage into positive peaks for the
            // detector.
            x *= -1.0f;

            if (Velbebex.Automotive.DSP.StatsClass.MinMax(x.Data, 0).Low < 0.5f)
                x.Invalidate();

            double[] data = SignalPeakDetector.Detect(
                x, (float)(x.RangeY.High * 0.5f));

            if (data.Length == 0)
                throw new Exception("Failed to find event points.");

            float[] delta = SharedFunctions.ArrayDelta(data);

            // The smallest change in Q
            RangeD Q = Velbebex.Automotive.DSP.StatsClass.MinMax(delta, 0);

            // Remove noise from the delta Q
            List<double> timePoints = new List<double>(delta.Length / 3);

            // Analyze the Q and determine the
            // false positives in the array
            for (int i = 0; i < delta.Length - 1; i++)
            {
                // Keeps data[i] when the next gap minus this gap is below half the largest gap.
                // With gaps 10, 10 and 2, both checks pass. The last two events are never
                // candidates.
                if (delta[i + 1] - delta[i] < Q.High * 0.5f)
                {
                    timePoints.Add(data[i]);
                }
            }

            // Convert back to array
            return timePoints.ToArray();
        }
    }
}
