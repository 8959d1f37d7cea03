/*
 * Scans a spectrum from startIndex for runs of bins above threshold and records each run's highest
 * bin as a FrequencySpike, with frequency equal to bin index times the signal's ScaleX. A run
 * closes when a bin drops to threshold or below, or when a bin that is not a new maximum is
 * followed by a rise, which splits neighbouring peaks. Spikes come out in ascending bin order.
 */
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="FrequencySpikeDetector"/>
/// </summary>
public class FrequencySpikeDetector
{
    /// <summary>
    /// The FindFrequencies.
    /// </summary>
    /// <param name="signal">The signal<see cref="SignalF"/>.</param>
    /// <param name="startIndex">The startIndex<see cref="int"/>.</param>
    /// <param name="threshold">The threshold<see cref="float"/>.</param>
    /// <param name="spikeMax">The spikeMax<see cref="float"/>.</param>
    /// <returns>The <see cref="List{FrequencySpike}"/>.</returns>
    public static List<FrequencySpike> FindFrequencies(SignalF signal, int startIndex, float threshold, float spikeMax)
    {
        if (signal.Data is null)
        {
            throw new ArgumentException("signal.Data is null", nameof(signal));
        }

        float[] data = signal.Data;

        List<FrequencySpike> frequencySpikes = [];

        float frequencyStep = (float) signal.ScaleX;

        bool found = false;
        int index = 0,
            frequencyIndex = startIndex;

        // Stopping one bin short keeps data[frequencyIndex + 1] in range, so the last bin never
        // opens or extends a run.
        for (; frequencyIndex < data.Length - 1; frequencyIndex++)
        {
            if (found)
            {
                if (data[frequencyIndex] > threshold)
                {
                    if (data[frequencyIndex] > spikeMax)
                    {
                        spikeMax = data[frequencyIndex];
                        index = frequencyIndex;
                    }
                    else
                    {
                        // A rise after a non-peak bin starts a second peak: this run is closed,
                        // and the next bin, being higher, reopens one.
                        if (data[frequencyIndex + 1] > data[frequencyIndex])
                        {
                            found = false;
                            // For example, peak bin 12 with ScaleX 2.5 gives frequency 30.
                            frequencySpikes.Add(new(index, index * frequencyStep, spikeMax));
                        }
                    }
                }
                else
                {
                    found = false;
                    frequencySpikes.Add(new(index, index * frequencyStep, spikeMax));
                }
            }
            else
            {
                if (data[frequencyIndex] > threshold)
                {
                    found = true;
                    spikeMax = data[frequencyIndex];
                    index = frequencyIndex;
                }
            }
        }

        // A run still open when the scan ends is kept rather than dropped.
        if (found)
        {
            frequencySpikes.Add(new(index, index * frequencyStep, spikeMax));
        }

        return frequencySpikes;
    }
}
