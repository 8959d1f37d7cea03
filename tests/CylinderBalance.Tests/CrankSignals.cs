using System;
using BrivaVik.Signals;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// Makes the signal of a 60-2 crank sensor of a four-stroke engine whose speed rises after each firing:
    /// each cylinder's push sets the swing of the speed over its firing interval.
    /// </summary>
    internal static class CrankSignals
    {
        public const double SampleRate = 20000.0;

        /// <param name="rpm">mean engine speed</param>
        /// <param name="push">swing of the speed (part of the mean) per cylinder, in firing order</param>
        /// <param name="cycles">engine cycles (two revolutions each)</param>
        /// <param name="misfire">index of the firing event that gives no push, or -1</param>
        public static SignalS Make(double rpm, double[] push, int cycles, int misfire)
        {
            int cylinders = push.Length;
            double meanRevs = rpm / 60.0;
            var data = new float[(int)(cycles * 2.0 / meanRevs * SampleRate)];
            double revs = 0.0;
            for (int i = 0; i < data.Length; i++)
            {
                double firing = revs * cylinders / 2.0;
                int firingEvent = (int)firing;
                // the first revolution runs steady and the pushes grow over the next two: the filters settle on it
                double swing = firingEvent == misfire || revs < 1.0 ? 0.0 : push[firingEvent % cylinders];
                swing *= Math.Min(1.0, Math.Max(0.0, revs - 1.0) / 2.0);
                double speed = meanRevs * (1.0 + swing * Math.Sin(2.0 * Math.PI * (firing - firingEvent)));
                // the last revolution speeds up: the fastest tooth falls after the analysed part
                speed *= 1.0 + 0.3 * Math.Max(0.0, revs - (cycles * 2.0 - 1.0));
                double tooth = revs * 60.0;
                int toothIndex = (int)tooth % 60;
                data[i] = toothIndex >= 58 ? 0f : (float)Math.Sin(2.0 * Math.PI * tooth);
                revs = revs < 1.0 ? (i + 1) * meanRevs / SampleRate : revs + speed / SampleRate;
            }
            var signal = new SignalF { Data = data, ScaleX = 1.0 / SampleRate };
            signal.Invalidate();
            return SignalS.Convert(signal);
        }
    }
}
