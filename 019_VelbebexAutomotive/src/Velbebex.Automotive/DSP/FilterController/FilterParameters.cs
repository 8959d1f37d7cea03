/*
 * Holds one filter kind and its low and high cutoffs, fixed by the constructor because the setters
 * are private. ApplyFilter sends the signal to the matching Filtering method with TapCount taps.
 * Low-pass reads only the low cutoff, high-pass only the high one, and the band filters use both.
 */
using System;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP.FilterController;

public class FilterParameters {
    /// <summary>
    /// Every filter built here is passed this value as its size.
    /// </summary>
    public const int TapCount = 10000;

    private float highCut, lowCut;
    private Filter filter;

    public FilterParameters(Filter filter, float lowCutoff, float highCutoff) { 
        highCut = highCutoff;
        lowCut = lowCutoff;
        this.filter = filter;
    }

    public float HighCutoffFrequency { get => highCut; private set => highCut = value; }
    public float LowCutoffFrequency { get => lowCut; private set => lowCut = value; }
    public Filter Filter { get => filter; private set => filter = value; }

    public SignalF ApplyFilter(SignalF input)
    {
        switch (Filter)
        {
            case Filter.None:
                return input;

            case Filter.LowPass:
                return Filtering.ApplyLowPassFilter(input, LowCutoffFrequency, TapCount);

            case Filter.HighPass:
                return Filtering.ApplyHighPassFilter(input, HighCutoffFrequency, TapCount);

            case Filter.BandPass:
                return Filtering.ApplyBandPassFilter(input, LowCutoffFrequency,
                    HighCutoffFrequency, TapCount);

            case Filter.BandReject:
                return Filtering.ApplyBandRejectFilter(input, LowCutoffFrequency,
                    HighCutoffFrequency, TapCount);

            // Reached for any Filter value outside the five handled cases, such as an integer cast
            // to Filter.
            default: throw new InvalidOperationException("Invalid filter type");
        }
    }
}
