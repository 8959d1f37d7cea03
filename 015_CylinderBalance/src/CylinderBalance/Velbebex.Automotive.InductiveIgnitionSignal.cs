/*
 * Finds falling-crossing event times in an inductive ignition trace, giving Crossings.Find levels
 * at a third and a half of RangeY.Low plus RangeY.High.
 */
using BrivaVik.Signals;
using BrivaVik.Measurements;

namespace Velbebex.Automotive
{
    public static class InductiveIgnitionSignal
    {
        public static double[] GetEvents(Signal signal)
        {
            return Crossings.Find(signal
                , (signal.RangeY.Low + signal.RangeY.High) / 3
                , (signal.RangeY.Low + signal.RangeY.High) / 2
                , 2.0, CrossingTypes.Falling);
        }
    }
}
