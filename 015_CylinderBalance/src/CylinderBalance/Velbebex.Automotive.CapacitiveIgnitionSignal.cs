/*
 * Helpers for a capacitive ignition trace: a polarity test, and event detection from falling
 * crossings at levels taken from the signal's Y range.
 */
using System;
using BrivaVik.Signals;
using BrivaVik.Measurements;

namespace Velbebex.Automotive
{
    public static class CapacitiveIgnitionSignal
    {
        public static bool IsInverted(Signal signal)
        {
            // Example: Low -10 and High 5 give 10 > 5, so the trace counts as inverted.
            return (Math.Abs(signal.RangeY.Low) >
                Math.Abs(signal.RangeY.High));
        }

        public static double[] GetEvents(Signal signal)
        {
            return Crossings.Find(signal
                , (signal.RangeY.Low + signal.RangeY.High) / 3
                , (signal.RangeY.Low + signal.RangeY.High) / 2
                , 2.0, CrossingTypes.Falling);
        }
    }
}
