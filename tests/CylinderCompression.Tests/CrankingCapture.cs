using System;
using System.Globalization;
using System.Linq;
using BrivaVik.Signals;

/// <summary>
/// Makes the battery voltage of an engine cranked without starting: rest voltage, the drop when the
/// starter engages, one dip per compression stroke (deeper for a cylinder with more compression),
/// and the recovery when cranking ends. Optionally a pressure sensor on one cylinder (volts, 1 V = 125 psi).
/// </summary>
internal static class CrankingCapture
{
    /// <summary>
    /// The sample step is 1 ms, so the default 11000 samples span 11 s. That covers 1 s at rest,
    /// cranking until 9.5 s and the recovery after it.
    /// </summary>
    public const double SampleInterval = 0.001;
    /// <summary>
    /// One count is 20/32767 V, so a short reaches about ±20 V. Rest voltage of 12.6 V is about
    /// 20643 counts.
    /// </summary>
    const double VoltsPerCount = 20.0 / 32767;

    /// <param name="dips">dip depth in volts of each cylinder, in firing order</param>
    /// <param name="firstEvent">firing-order position of the first compression while cranking</param>
    public static SignalS Voltage(double[] dips, double rpm = 250, int firstEvent = 0, double end = 9.5, int samples = 11000)
    {
        int n = dips.Length;
        // Two crank revolutions take 120/rpm s, shared evenly by the cylinders. At 250 rpm with 6
        // cylinders that is 120/250/6 = 0.08 s between dips.
        double interval = 120.0 / rpm / n;
        var signal = new SignalS(samples, SampleInterval, VoltsPerCount);
        // A fixed seed makes every run produce the same samples, which the file round trip
        // compares exactly.
        var noise = new Random(7);
        for (int i = 0; i < signal.Data.Length; i++)
        {
            double t = i * SampleInterval;
            double v = 12.6;
            if (t >= 1.0 && t < end)
            {
                double c = t - 1.0;
                int k = (int)(c / interval);
                // The phase runs from 0 to 1 within one compression. Because sin² is 0 at both
                // ends and 1 at 0.5, each dip is full depth mid-way.
                double phase = c / interval - k;
                // Wraps round the firing order; firstEvent picks which position compresses first.
                double dip = dips[(k + firstEvent) % n];
                // When the starter engages it pulls up to 2 V more at c = 0, fading linearly to
                // nothing by 50 ms.
                v = 10.4 - dip * Math.Pow(Math.Sin(Math.PI * phase), 2) - (c < 0.05 ? 2.0 * (1 - c / 0.05) : 0);
            }
            else if (t >= end)
            {
                // Recovery starts 0.8 V below rest with a 0.2 s time constant, so 0.2 s after the
                // end it is 0.8·e⁻¹ ≈ 0.29 V below.
                v = 12.6 - 0.8 * Math.Exp(-(t - end) / 0.2);
            }

            v += (noise.NextDouble() - 0.5) * 0.01;
            signal.Data[i] = (short)Math.Round(v / VoltsPerCount);
        }

        signal.Invalidate();
        return signal;
    }

    /// <summary>The rows of the scope stand-in's waveform file: the sample interval, then the voltage on channel A.</summary>
    public static string[] ScopeRows(SignalS voltage) =>
        new[] { SampleInterval.ToString("R", CultureInfo.InvariantCulture) }
            .Concat(voltage.Data.Select(v => (v * VoltsPerCount).ToString("R", CultureInfo.InvariantCulture) + ",0")).ToArray();

    /// <summary>Pressure on the sensor cylinder: a pulse (1 V = 125 psi) at each of its compressions.</summary>
    public static SignalS Pressure(int cylinders, int sensorPosition, double psi, double rpm = 250, int firstEvent = 0, double end = 9.5)
    {
        double interval = 120.0 / rpm / cylinders;
        // The pressure channel has the same 11000 samples as the default voltage, so the two line
        // up. At 2/32767 V per count, 150 psi (1.2 V) is about 19660 counts. Anything above 250
        // psi (2 V) is beyond the short range.
        var signal = new SignalS(11000, SampleInterval, 2.0 / 32767);
        for (int i = 0; i < signal.Data.Length; i++)
        {
            double t = i * SampleInterval;
            double v = 0;
            if (t >= 1.0 && t < end)
            {
                double c = t - 1.0;
                int k = (int)(c / interval);
                double phase = c / interval - k;
                // Only the sensor cylinder's compressions make a pulse; every other interval stays
                // at 0.
                if ((k + firstEvent) % cylinders == sensorPosition)
                {
                    v = psi / 125.0 * Math.Pow(Math.Sin(Math.PI * phase), 2);
                }
            }

            signal.Data[i] = (short)Math.Round(v / (2.0 / 32767));
        }

        signal.Invalidate();
        return signal;
    }
}
