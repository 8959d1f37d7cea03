using System;
using System.Linq;
using BrivaVik.Signals;

namespace BatteryTest.Tests;

/// <summary>
/// A start of an engine as the clamps see it: the battery rests at <see cref="Emf"/> volts, the starter cranks from
/// <see cref="CrankStart"/> to <see cref="CrankStop"/> (inrush, then compression pulses of <see cref="Ripple"/> amps at 10 Hz)
/// through the battery's internal resistance <see cref="Resistance"/>; then the alternator charges at
/// <see cref="ChargingLevel"/> volts (with an overshoot and a 250 Hz ripple, above the low-pass of the analysis) and <see cref="ChargingCurrent"/> amps, or, when <see cref="EngineStarts"/> is false,
/// the battery recovers towards its rest voltage.
/// The extra voltages are the starter's positive terminal and the ground path, for the extended drop.
/// </summary>
internal sealed class CrankingProfile
{
    public double Emf { get; set; } = 12.72;
    public double Resistance { get; set; } = 0.008;
    public double PositivePathResistance { get; set; } = 0.001;
    public double GroundPathResistance { get; set; } = 0.0015;
    public double Ripple { get; set; } = 60;
    public double ChargingLevel { get; set; } = 14.2;
    public double AlternatorRipple { get; set; } = 0.05;
    public double ChargingCurrent { get; set; } = 10;
    public bool EngineStarts { get; set; } = true;
    public double CrankStart { get; set; } = 3.0;
    public double CrankStop { get; set; } = 6.0;
    public double Duration { get; set; } = 12.0;
    public double Interval { get; set; } = 0.001;

    /// <summary>
    /// 12 s / 1 ms = 12000 samples. Rounding guards against the division landing just below a whole
    /// number.
    /// </summary>
    public int Count => (int)Math.Round(Duration / Interval);

    public double Time(int k) => k * Interval;

    public double Current(double t)
    {
        if (t < CrankStart)
            return 0;
        if (t < CrankStop)
            return (150 + 250 * Math.Exp(-(t - CrankStart) / 0.15)) * (1 - Math.Exp(-(t - CrankStart) / 0.01))
                + Ripple * Math.Sin(2 * Math.PI * 10 * (t - CrankStart));
        // Negative current charges the battery: 10 A plus 15 A that decays over 0.3 s.
        return EngineStarts ? -ChargingCurrent - 15 * Math.Exp(-(t - CrankStop) / 0.3) : 0;
    }

    public double Voltage(double t)
    {
        // Before and during the crank, the clamp voltage is the rest voltage less the internal
        // drop: 12.72 V at rest.
        if (t < CrankStop)
            return Emf - Resistance * Current(t);
        if (!EngineStarts)
            return Emf - 0.3 * Math.Exp(-(t - CrankStop) / 2);      // the battery recovers
        // A 0.4 V overshoot decays over 0.5 s on top of the charging level.
        return ChargingLevel + 0.4 * Math.Exp(-(t - CrankStop) / 0.5) + AlternatorRipple * Math.Sin(2 * Math.PI * 250 * t);
    }

    /// <summary>
    /// The starter's positive terminal sits one positive-path drop below the battery.
    /// </summary>
    public double StarterPositive(double t) => Voltage(t) - PositivePathResistance * Current(t);

    public double GroundPath(double t) => GroundPathResistance * Current(t);

    /// <summary>
    /// The peak is taken over the samples, the same points the analyser sees, not the continuous
    /// curve.
    /// </summary>
    public double MaximumCurrent => Enumerable.Range(0, Count).Max(k => Current(Time(k)));

    public SignalF Signal(Func<double, double> volts) =>
        new SignalF(Count, Interval, Enumerable.Range(0, Count).Select(k => (float)volts(Time(k))).ToArray());

    /// <summary>The samples as a scope unit delivers them: 16-bit values over +/-<paramref name="fullScale"/>.</summary>
    public SignalS Captured(Func<double, double> values, double fullScale) =>
        new SignalS(Enumerable.Range(0, Count).Select(k => (short)Math.Round(values(Time(k)) / fullScale * short.MaxValue)).ToArray(),
                    Interval, fullScale / short.MaxValue);

    /// <summary>The rows of the scope stand-in's waveform file: interval, then battery voltage, clamp volts (1 mV/A), starter positive, ground path.</summary>
    public string[] ScopeRows(double ampsPerVolt) =>
        new[] { Interval.ToString("R", System.Globalization.CultureInfo.InvariantCulture) }
            .Concat(Enumerable.Range(0, Count).Select(k => string.Join(",", new[]
            {
                Voltage(Time(k)), Current(Time(k)) / ampsPerVolt, StarterPositive(Time(k)), GroundPath(Time(k)),
            }.Select(v => v.ToString("R", System.Globalization.CultureInfo.InvariantCulture)))))
            .ToArray();
}
