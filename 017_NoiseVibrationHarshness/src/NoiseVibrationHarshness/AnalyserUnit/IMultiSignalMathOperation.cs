/*
 * Reduces a sequence of signals to one combined Signal in a single PerformMath call.
 */
using System.Collections.Generic;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit;

public interface IMultiSignalMathOperation
{
    Signal PerformMath(IEnumerable<Signal> signals);
}
