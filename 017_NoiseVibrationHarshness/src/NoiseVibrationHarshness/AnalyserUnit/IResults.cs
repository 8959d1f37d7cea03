/*
 * Shared base of the result types: every result reports the scope channel it came from.
 */
using MelnoZa.Common;

namespace NoiseVibrationHarshness.AnalyserUnit;

public interface IResults
{
    ScopeChannelIndex ChannelIndex { get; }
}
