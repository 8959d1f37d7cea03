using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
            // Sized for the cycles at base speed. For example, 12 cycles at 250 rpm is 24
            // revolutions over 4.1667 rev/s, 5.76 s or 28 800 samples.
            var data = new float[(int)(cycles * 2.0 / baseRevs * SampleRate)];
            double revs = 0.0;
            for (int i = 0; i < data.Length; i++)
            {
                // A four-stroke engine fires cylinders / 2 times per revolution, so this counts
                // firing events since the start.
                double firing = revs * cylinders / 2.0;
                int firingEvent = (int)firing;
                // sin(π × fraction) is 0 at each firing and peaks midway, so the rise returns to
                // base speed before the next firing.
                double rise = firingEvent == misfire ? 0.0 : Math.Sin(Math.PI * (firing - firingEvent));
                // Speed is in revolutions per second. A push of 0.12 raises it by up to 12 %.
                double speed = baseRevs * (1.0 + push[firingEvent % cylinders] * rise * rise);
                double tooth = revs * 60.0;
                // 60 teeth per revolution, one sine period each. Teeth 58 and 59 read 0, forming
                // the two-tooth gap.
                data[i] = (int)tooth % 60 >= 58 ? 0f : (float)Math.Sin(2.0 * Math.PI * tooth);
                // Summing speed gives the angle, so a faster engine makes each tooth shorter in
                // time.
                revs += speed / SampleRate;
            }
            var signal = new SignalF { Data = data, ScaleX = 1.0 / SampleRate };
            signal.Invalidate();
            return SignalS.Convert(signal);
        }

        /// <summary>
        /// The ignition signal of cylinder 1 of the engine <see cref="Make"/> makes (without misfire): it falls as the
        /// cylinder fires, at the start of each engine cycle.
        /// </summary>
        public static SignalS Ignition(double rpm, double[] push, int cycles)
        {
            int cylinders = push.Length;
            double baseRevs = rpm / 60.0;
            var data = new float[(int)(cycles * 2.0 / baseRevs * SampleRate)];
            double revs = 0.0;
            for (int i = 0; i < data.Length; i++)
            {
                double firing = revs * cylinders / 2.0;
                double rise = Math.Sin(Math.PI * (firing - (int)firing));
                // Low for the first 0.1 revolution of each two-revolution cycle, when firing event
                // 0, 4, 8… belongs to cylinder 1.
                data[i] = revs % 2.0 < 0.1 ? 0f : 5f;
                // Advances revs as Make does without a misfire, so the ignition lines up with the
                // crank signal.
                revs += baseRevs * (1.0 + push[(int)firing % cylinders] * rise * rise) / SampleRate;
            }
            var signal = new SignalF { Data = data, ScaleX = 1.0 / SampleRate };
            signal.Invalidate();
            return SignalS.Convert(signal);
        }

        /// <summary>The scope stand-in's rows (sample interval, then volts) of a signal <see cref="Make"/> made.</summary>
        public static IEnumerable<string> Rows(SignalS signal) =>
            new[] { (1.0 / SampleRate).ToString(CultureInfo.InvariantCulture) }
                .Concat(SignalF.Convert(signal).Data.Select(v => (0.25 * v).ToString("F5", CultureInfo.InvariantCulture)));

        /// <summary>
        /// The scope stand-in's rows (sample interval, then volts) of the battery's AC ripple while the engine cranks:
        /// the starter's commutator ripple (48 per revolution) whose pace follows the engine speed, which each
        /// cylinder's compression slows by its part of <paramref name="rpm"/>.
        /// </summary>
        public static IEnumerable<string> BatteryRipple(double rpm, double[] compression, double seconds)
        {
            const double rate = 20000.0;
            // The first row is the sample interval, 0.00005 s.
            yield return (1.0 / rate).ToString(CultureInfo.InvariantCulture);
            double revs = 0.0, commutator = 0.0;
            for (int i = 0; i < seconds * rate; i++)
            {
                double firing = revs * compression.Length / 2.0;
                double rise = Math.Sin(Math.PI * (firing - (int)firing));
                // rise² - 0.5 averages zero over a firing interval. Each compression slows one
                // half of the interval and speeds the other, which keeps the mean near rpm.
                double speed = rpm / 60.0 * (1.0 + compression[(int)firing % compression.Length] * (rise * rise - 0.5));
                yield return (0.1 * Math.Sin(2.0 * Math.PI * commutator)).ToString("F5", CultureInfo.InvariantCulture);
                revs += speed / rate;
                // 48 ripples per revolution: 220 rpm gives 220 / 60 × 48 = 176 Hz.
                commutator += speed * 48.0 / rate;
            }
        }
    }
}
