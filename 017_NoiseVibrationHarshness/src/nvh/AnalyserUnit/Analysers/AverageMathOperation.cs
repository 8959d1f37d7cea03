/*
 * Averages several signals value by value. Each is converted to a SignalF, the data arrays are
 * summed into a zeroed array sized like the first signal, and the sum is divided by the number of
 * signals before converting back to SignalS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Interfaces.Performance;
using BrivaVik.Signals;
using BrivaVikUnit = BrivaVik.Units.UnitBase;
using FreqSignal = BrivaVik.Signals.SignalF;
using SimpleIoc = Velbebex.SimpleIoC.Current;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class AverageMathOperation : IMultiSignalMathOperation
    {
        public Signal PerformMath(IEnumerable<Signal> signals)
        {
           
            // Cast throws if any input is not a SignalS. The query is deferred, so each Count,
            // First and foreach below builds new SignalF objects from the inputs.
            IEnumerable<FreqSignal> freqSigs = signals.Cast<SignalS>().Select(a => new FreqSignal(a));
            // No input gives null, and a single input is returned converted, with no arithmetic.
            if (freqSigs.Count() <= 1)
            {
               FreqSignal one= freqSigs.FirstOrDefault();
               return one == null ? null : SignalS.Convert(one);
            }
            
            FreqSignal first = freqSigs.First();
            FreqSignal averagedSig = first.CloneEmpty();
            averagedSig.Data = new float[first.Data.Length];
           
            foreach (FreqSignal sig in freqSigs)
            {
                SimpleIoc.Resolve<IMathsArray>().Add(sig.Data,averagedSig.Data);
            }

            // For example, data [2, 4] and [4, 8] sum to [6, 12], which divided by 2 gives [3, 6].
            SimpleIoc.Resolve<IMathsConstant>().DivideByConstant(averagedSig.Data, freqSigs.Count());
            return SignalS.Convert(averagedSig);
        }
    }
}
