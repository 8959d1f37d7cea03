/*
 * Combines the spectra of several periodic results into one root-sum-square spectrum. For each
 * non-null result, the selector's spectrum is cloned, squared element by element and added into a
 * running power sum. The square root of that sum is taken at the end. Units come from the first
 * non-null result and are used to scale the output only when appliesToIcsa is set.
 */
using MelnoZa.Common;
using Velbebex.Automotive.DSP;
using Velbebex.Interfaces.Performance;
using System;
using System.Collections.Generic;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using BrivaVik.Signals;
using BrivaVik.Units;
using Velbebex.Automotive.DSP.Spectrum;

internal sealed class AllChannelRmsSpectrumCalculator : VibrationAnalyserAllChannelMathResultBase
{
    internal AllChannelRmsSpectrumCalculator(IEnumerable<IVibrationAnalyserAllChannelResults> periodicResults, VibrationSettings vibrationSettings)
        : base(periodicResults, vibrationSettings)
    {
    }

    protected override SignalF? CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> periodicResults, Func<IVibrationAnalyserAllChannelResults, SignalF?> selector, bool appliesToIcsa)
    {
        SignalF? powerSum = null;
        SIUnitBase? units = null;

        foreach (var periodicResult in periodicResults)
        {
            if (periodicResult is null)
            {
                continue;
            }

            units ??= periodicResult.UnitBase;

            var sourceSpectrum = selector(periodicResult);

            // Squaring works in place, so the clone keeps the periodic result's own spectrum
            // unchanged.
            SignalF? clonedSpectrum = sourceSpectrum?.Clone();

            if (clonedSpectrum is not null)
            {
                if (powerSum is null)
                {
                    // The accumulator takes its shape from the first spectrum found, and its data
                    // is replaced with zeros so the sum starts from nothing.
                    powerSum = clonedSpectrum.CloneEmpty();
                    powerSum.Data = new float[clonedSpectrum.Data.Length];
                }

                Velbebex.SimpleIoC.Current.Resolve<IMathsArray>().Square(0, clonedSpectrum.Data.Length, clonedSpectrum.Data);

                Velbebex.SimpleIoC.Current.Resolve<IMathsArray>().Add(clonedSpectrum.Data, powerSum.Data);
            }
        }
        
        if (powerSum is not null)
        {
            // Example: two spectra holding 3 and 4 in a bin give 9 + 16 = 25, and the root makes
            // that bin 5.
            Velbebex.SimpleIoC.Current.Resolve<IMathsArray>().SquareRoot(powerSum.Data, out float[] arr);
            powerSum.Data = arr;

            if (appliesToIcsa && units is not null)
            {
                powerSum = ScaleSignal(units!, powerSum);
            }

            powerSum?.Invalidate();
        }

        // Null when there were no results or the selector returned null for every one.
        return powerSum;
    }
}
