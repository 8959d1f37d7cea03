/*
 * Runs a forward spectral transform with the configured window and units, and keeps only the
 * leading values of the result, up to the frequency of interest.
 */
using System;
using Velbebex.Automotive.DSP.Spectrum;
using NoiseVibrationHarshness.Settings;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class AnalyserFFT
    {
        public AnalyserFFT(FFTUnit unit, WindowType type, FrequencyValue maxFrequencyOfInterest)
        {
            fftunit = unit;
            fftWindowingType = type;
            fftMaxFrequencyOfInterest = maxFrequencyOfInterest;
        }

        private FFTUnit fftunit;
        private WindowType fftWindowingType;
        private FrequencyValue fftMaxFrequencyOfInterest;

        public SignalF Process(SignalF signal)
        {
            SignalF sig = fftunit.ForwardTransform2(signal, fftWindowingType,fftMaxFrequencyOfInterest.Units);

            // The cutoff is the lower of the frequency of interest and the top of the transformed
            // X range, turned by ConvertX into a count of leading values; for example, a 5000
            // limit on a range ending at 2000 uses 2000.
            int averageCnt = sig.ConvertX(Math.Min( fftMaxFrequencyOfInterest.Frequency,sig.RangeX.High));
            SignalF averagedSig = new SignalF(averageCnt, sig.ScaleX);

            averagedSig.Data = new float[averageCnt]; // the bins up to the frequency of interest, which the copy below takes

            sig.Invalidate();

            // The result keeps the transformed signal's X scale, so its values line up with the
            // same frequencies, only fewer of them.
            Array.Copy(sig.Data, averagedSig.Data, averageCnt);
            return averagedSig;
        }
    }
}
