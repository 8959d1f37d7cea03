/*
 * Finds the strongest peaks of a spectrum once, at construction, and answers amplitude lookups at
 * chosen frequencies. The constructor estimates a noise floor and asks the spike detector for up
 * to 20 spikes above it, with 9 as its second argument. It sorts them by descending magnitude and
 * keeps at most the first 12, which Frequencies() returns as the same stored array on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Automotive.DSP
{
    public class SpectrumProcessing
    {
        private readonly BrivaVik.Signals.SignalF spectrum;
        private readonly FrequencySpike[] frequencies;
        public SpectrumProcessing(BrivaVik.Signals.SignalF spectrum)
        {
            this.spectrum = spectrum;
            var frequencies = Frequencies(20);
            // Caps the stored peaks at 12: with 20 spikes found, 12 are kept; with 5 found, all 5
            // are kept.
            this.frequencies = new FrequencySpike[frequencies.Length < 12 ? frequencies.Length : 12];
            Array.Copy(frequencies, this.frequencies, Math.Min(frequencies.Length, this.frequencies.Length));
        }
        /// <summary>
        /// Gets the amplitudes in the spectrum at each of the frequencies provided.
        /// </summary>
        /// <param name="frequencies">List of Hertz values to pick</param>
        /// <returns>List of Spectrum Frequency Spikes.</returns>
        public FrequencySpike[] AmplitudesAtFrequencies(double[] frequencies)
        {
            List<FrequencySpike> spikes = new List<FrequencySpike>(frequencies.Length);

            for (int j = 0; j < frequencies.Length; ++j)
            {
                double frequency = frequencies[j];
                // The result always has one entry per requested frequency, in input order. A
                // frequency that is zero or less, or at or above the spectrum's upper X bound,
                // gives amplitude 0 and index 0 instead of its position j.
                if (frequency > 0 && frequency < spectrum.RangeX.High)
                {
                    int i = spectrum.ConvertX(frequency);
                    // A bin index past the end of the data also reads as amplitude 0.
                    float amplitude = (i >= spectrum.Length ? 0f : spectrum.Data[i]);
                    spikes.Add(new FrequencySpike(j, (float)frequency, amplitude));
                }
                else
                    spikes.Add(new FrequencySpike(0, (float)frequency, 0f));
            }
            return spikes.ToArray();
        }
        public FrequencySpike[] Frequencies()
        {
            return frequencies;
        }
        private FrequencySpike[] Frequencies(int length)
        {
            double noiseFloor = NoiseFloor.CalculateNoiseFloor(this.spectrum);
            List<FrequencySpike> spikes = FrequencySpikeDetector.FindFrequencies(this.spectrum, 9, (float)noiseFloor, length);
            // Comparing b to a sorts largest magnitude first, so the later truncation keeps the
            // strongest peaks.
            spikes.Sort((a, b) => b.Magnitude.CompareTo(a.Magnitude));
            return spikes.ToArray();
        }
    }
}
