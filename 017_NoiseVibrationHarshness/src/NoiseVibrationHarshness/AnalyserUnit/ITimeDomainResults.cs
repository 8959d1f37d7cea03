/*
 * A time-domain result: a labelled Signal plus the channel index inherited from IResults.
 */
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit;

public interface ITimeDomainResults : IResults
{
    string Label { get; }

    Signal Data { get; }
}
