using System;
using BrivaVik.Signals;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// Makes the signal of a 60-2 crank sensor of a four-stroke engine whose speed rises after each firing:
    /// each cylinder's push sets how far the speed climbs over its firing interval before it falls back.
    /// </summary>
    internal static class CrankSignals
    {
        public const double SampleRate = 5000.0;

        /// <param name="rpm">engine speed between the pushes</param>
        /// <param name="push">rise of the speed (part of <paramref name="rpm"/>) per cylinder, in firing order</param>
        /// <param name="cycles">engine cycles (two revolutions each)</param>
        /// <param name="misfire">index of the firing event that gives no push, or -1</param>
        public static SignalS Make(double rpm, double[] push, int cycles, int misfire)
        {
            int cylinders = push.Length;
            double baseRevs = rpm / 60.0;
            var data = new float[(int)(cycles * 2.0 / baseRevs * SampleRate)];
            double revs = 0.0;
            for (int i = 0; i < data.Length; i++)
            {
                double firing = revs * cylinders / 2.0;
                int firingEvent = (int)firing;
                double rise = firingEvent == misfire ? 0.0 : Math.Sin(Math.PI * (firing - firingEvent));
                double speed = baseRevs * (1.0 + push[firingEvent % cylinders] * rise * rise);
                double tooth = revs * 60.0;
                data[i] = (int)tooth % 60 >= 58 ? 0f : (float)Math.Sin(2.0 * Math.PI * tooth);
                revs += speed / SampleRate;
            }
            var signal = new SignalF { Data = data, ScaleX = 1.0 / SampleRate };
            signal.Invalidate();
            return SignalS.Convert(signal);
        }
    }
}
