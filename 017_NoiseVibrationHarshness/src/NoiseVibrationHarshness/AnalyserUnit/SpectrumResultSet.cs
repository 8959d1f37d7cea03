using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    /// <summary>
    /// Represents the set of result data that was created from an acquisition
    /// </summary>
    /// <param name="Spectrum">The <see cref="SignalF"/> spectrum result for the frequency domain</param>
    /// <param name="Rpm">The engine rpm during the acquisition</param>
    /// <param name="RoadSpeedInMph">The road speed during the acquisition</param>
    /// <param name="Gear">The selected gear during the acquisition</param>
    public record SpectrumResultSet(SignalF Spectrum, double Rpm, double RoadSpeedInMph, int Gear);
}
