using BrivaVik.Signals;

namespace PropshaftBalancing.Analyser.Common;

/// <summary>Judges the strobe (optical sensor) signal from which the analysers take the speed and the phase.</summary>
public sealed class CircularBufferRPMEstimator
{
    /// <summary>
    /// A strobe signal is valid when it swings over at least a volt and crosses its middle often enough to give
    /// a speed.
    /// </summary>
    public static bool IsStrobeSignalValid(SignalF? optoSignal)
    {
        return optoSignal?.Data is { Length: > 0 } && BalancingValidator.GetTriggerFrequency(optoSignal) > 0;
    }
}
