/*
 * Combines one or more signals into their point-by-point vector magnitude. Each result point is
 * the square root of the sum of the squares of the matching points across all inputs. A single
 * input takes a shortcut that returns its absolute values, which is the same magnitude, and no
 * input gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex;
using Velbebex.Interfaces.Performance;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class VectorSumMathOperation : IMultiSignalMathOperation
    {
        public Signal PerformMath(IEnumerable<Signal> signals)
        {
            if (signals.Count() is 0)
            {
                return null;
            }

            // Handle single signal
            if (signals.Count() is 1)
            {
                // Abs gives |x|, which matches sqrt(x²) from the general path, so a lone value of
                // -3 yields 3.
                var singleSignal = SignalF.Convert(signals.First());
                var resultSignal = singleSignal.CloneEmpty();
                var maths = SimpleIoC.Current.Resolve<IMathsArray>();
                maths.Abs(singleSignal.Data, out var absData);
                resultSignal.Data = absData;

                var output = (Signal)SignalS.Convert(resultSignal);
                output.Invalidate();
                return output;
            }

            SignalF first = null;

            // More than one signal
            foreach (var signal in signals)
            {
                var signalF = SignalF.Convert(signal);
                var maths = SimpleIoC.Current.Resolve<IMathsArray>();

                if (first is null)
                {
                    // The accumulator takes its shape and length from the first signal and starts
                    // at zero, and each later signal is added into it index by index.
                    first = signalF.CloneEmpty();
                    first.Data = new float[signalF.Data.Length];
                }

                // The data is squared before adding, so inputs 3 and 4 leave 9 + 16 = 25 in the
                // accumulator, and the square root below gives 5.
                maths.Square(0, signalF.Data.Length, signalF.Data);
                maths.Add(signalF.Data, first.Data); //operation on each data point
            }

            if (first is null)
            {
                return null;
            }

            var squaredMaths = SimpleIoC.Current.Resolve<IMathsArray>();
            squaredMaths.SquareRoot(first.Data, out var data);
            first.Data = data;
            var resultCast = (Signal)SignalS.Convert(first);
            resultCast.Invalidate();

            return resultCast;
        }
    }
}
