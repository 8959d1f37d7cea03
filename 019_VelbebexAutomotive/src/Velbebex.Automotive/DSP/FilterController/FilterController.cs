/*
 * Runs BrivaVik filters over a signal with cutoffs given in the signal's own units. Each method
 * multiplies the cutoff by the signal's ScaleX. If the result is zero or negative, it returns the
 * input signal unchanged. Otherwise it builds a FilterF of the given size and returns what that
 * filter's Run produces.
 */
using BrivaVik.Filters;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP.FilterController;

public static class Filtering {

    public static SignalF ApplyLowPassFilter(SignalF signal, float frequency, int size) {

        // For example, a frequency of 50 with ScaleX 0.001 gives a cutoff of 0.05, while a zero
        // frequency skips filtering.
        double f = frequency * signal.ScaleX;

        if (f <= 0) { return signal; }

        FilterF lp = FilterF.LowPass(f, size);
        return lp.Run(signal);
    }

    public static SignalF ApplyHighPassFilter(SignalF signal, float frequency, int size)
    {
        double f = frequency * signal.ScaleX;

        if (f <= 0) { return signal; }

        FilterF hp = FilterF.HighPass(f, size);
        return hp.Run(signal);
    }

    public static SignalF ApplyBandRejectFilter(SignalF signal, float f1, float f2, int size) {
        double c1 = f1 * signal.ScaleX;
        double c2 = f2 * signal.ScaleX;

        if ( c1 <= 0) { return signal;}
        if (c2 <= 0) { return signal; }

        FilterF br = FilterF.BandStop(new RangeD(c1, c2), size);
        return br.Run(signal);
    }

    public static SignalF ApplyBandPassFilter(SignalF signal, float f1, float f2, int size) {
        double b2, b1 = f1 * signal.ScaleX;

        if (b1 <= 0) { return signal;}
        else b2= f2 * signal.ScaleX;
        
        if (b2 <= 0) { return signal;}

        FilterF bp = FilterF.BandPass(new RangeD(b1, b2), size);
        return bp.Run(signal);
    }
}
