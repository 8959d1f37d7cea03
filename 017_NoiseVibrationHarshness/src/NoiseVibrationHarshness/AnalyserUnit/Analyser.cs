using System;
using System.Collections.Generic;
using System.Linq;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit;

public static class Analyser
{
    /// <summary>
    /// Create the report data.
    /// Get the spectrum result contain list of frequency and amplitude
    /// then scale it and find the spike
    /// </summary>
    /// <param name="rpm">machine rpm</param>
    /// <param name="roadSpeedInMph">machine speed</param>
    /// <param name="gear">Current gear (or engine speed) of the machine.</param>
    /// <param name="vibrationController">Vibration Settings</param>
    /// <param name="spectrum">Spectrum tell the value amplitude of each vibration </param>
    /// <param name="unknownFrequencies">Array of frequencies for which to find values.</param>
    /// <returns>Report Data. Note that the order of the returned data is not defined.</returns>
    public static List<VibrationResultSet> CreateReportData(float rpm, float roadSpeedInMph, int gear, VibrationController vibrationController, SignalF spectrum, double[]? unknownFrequencies = null)
    {
        SpectrumProcessing spectrumProcessing = new(spectrum);
        // Divided by the same constant as in CreateMarkerPoints. Keep the two matched so markers
        // and report rows line up.
        double[] values = vibrationController.EnabledVibrations().Select(vibration => vibration.Calculate(rpm, roadSpeedInMph, gear) / ConstantProvider.itk(13)).ToArray();
        FrequencySpike[] knownSpikes = spectrumProcessing.AmplitudesAtFrequencies(values);

        // Without explicit frequencies, unknown spikes are spectrum peaks away from the known
        // ones, numbered from 1 in rising frequency.
        FrequencySpike[] spikesOnSpectrum = unknownFrequencies == null
            ? GetFrequenciesFromSpectrum(spectrumProcessing.Frequencies(), knownSpikes)
            : spectrumProcessing.AmplitudesAtFrequencies(unknownFrequencies);

        // Setup reporting
        List<VibrationResultSet> reportData = [];

        // First output all the vibration orders that BrivaVik knows about first:
        IEnumerable<Vibration> enabledVibrations = vibrationController.EnabledVibrations();
        // Pairs vibrations and spikes by index, which relies on one spike per requested frequency
        // in the same order. If the counts differ, no known vibration is reported.
        if (enabledVibrations.Count() == knownSpikes.Length)
        {
            reportData.AddRange(enabledVibrations.Select((vibration, count) => new VibrationResultSet
            {
                Frequency = knownSpikes[count].Frequency, 
                ScaledAmplitude = knownSpikes[count].Magnitude,
                Name = $"{vibration.DisplayName} ({vibration.Order} Order)", 
                Id = vibration
            }));
        }
        // Then we output the vibrations that BrivaVik doesn't know about
        reportData.AddRange(spikesOnSpectrum.Select((spike, count) => new VibrationResultSet
        {
            Frequency = spike.Frequency,
            ScaledAmplitude = spike.Magnitude,
            Name = $"{Properties.Resources.Analyzer_VibrationTypeUnknown} {count + 1}",
            Id = new UnknownVibration(count, vibrationController)
        }));

        return reportData;
    }

    /// <summary>
    /// Creates a marker point for each enabled vibration at its calculated frequency.
    /// </summary>
    /// <param name="vibrationController">Vibration Settings</param>
    /// <param name="rpm">machine rpm</param>
    /// <param name="roadSpeedInMph">machine speed</param>
    /// <param name="gear">Current Gear</param>
    /// <returns></returns>
    internal static SpectrumMarkerPoints[] CreateMarkerPoints(VibrationController vibrationController, float rpm, float roadSpeedInMph, int gear)
    {
        List<SpectrumMarkerPoints> spectrumMarkerPoints = [];
        foreach (Vibration vibration in vibrationController.EnabledVibrations())
        {
            float magnitude = (float)(vibration.Calculate(rpm, roadSpeedInMph, gear) / ConstantProvider.itk(13));
            spectrumMarkerPoints.Add(new SpectrumMarkerPoints(vibration, magnitude));
        }
        return spectrumMarkerPoints.ToArray();
    }

    /// <summary>
    /// Drops spectrum spikes lying strictly within the tolerance of a known spike and copies the
    /// rest. It truncates to the limit before sorting, so which spikes survive depends on the input
    /// order.
    /// </summary>
    private static FrequencySpike[] GetFrequenciesFromSpectrum(IEnumerable<FrequencySpike> list, IEnumerable<FrequencySpike> stuffToDelete)
    {
        List<FrequencySpike> frequencies = [];

        foreach (FrequencySpike frequencySpike in list)
        {
            bool found = false;
            foreach (var unused in stuffToDelete.Where(spike => Math.Abs(spike.Frequency - frequencySpike.Frequency) < ConstantProvider.itj(0)))
            {
                found = true;
                break;
            }

            if (!found)
            {
                frequencies.Add(new FrequencySpike(frequencySpike));
            }
        }

        FrequencySpike[] result = frequencies.ToArray();
        if (result.Length > ConstantProvider.ith(12))
        {
            Array.Resize(ref result, ConstantProvider.ith(12));
        }

        Array.Sort(result, (a, b) => a.Frequency.CompareTo(b.Frequency));

        return result;
    }
}
