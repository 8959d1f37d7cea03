/*
 * Builds a single-precision FIR filter and applies it to SignalF data. The static factories turn a
 * corner frequency or band into a fraction of the sampling rate and pick a tap count. Each
 * constructor then checks its inputs, fills a double tap array from the resolved IFilters
 * generator, converts the taps to float and hands them to a resolved IFIR32State. Run and
 * ClearDelayLine both work through that state, so they only work on a filter whose constructor
 * completed.
 */
#region Imports
using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Interfaces.Performance;

using Velbebex;
#endregion

namespace BrivaVik.Filters;

public class FilterF
{
    /// <summary>
    /// Single-precision filter state that holds the float coefficients and the delay line.
    /// </summary>
    protected IFIR32State pState;
    protected int tapCount;
    protected WindowType windowType;

    /// <summary>
    /// Here the frequencies are given in Hz. Taps are eight per sampling-to-corner ratio, with
    /// eight as the floor. For example, a 1000 Hz corner at 48000 Hz gives 0.0208 and 48 * 8 = 384
    /// taps.
    /// </summary>
    public static FilterF LowPass(double CornerFrequency, double SamplingFrequency)
    {
        return new FilterF(FilterKind.Lowpass, CornerFrequency / SamplingFrequency,
            Math.Max((int)(SamplingFrequency / CornerFrequency * 8), 8),
            WindowTypes.Blackman, true);
    }

    public static FilterF LowPass(double freq, int size)
    {
        return new FilterF(FilterKind.Lowpass, freq, size, WindowTypes.Blackman, false);
    }

    public static FilterF ArbitraryFilter(
        FilterKind type, WindowTypes window, double freq, int size)
    {
        return new FilterF(type, freq, size, window, false);
    }

    /// <summary>
    /// The tap count is fixed at 32, whatever the corner frequency.
    /// </summary>
    public static FilterF HighPass(
double CornerFrequency, double SamplingFrequency)
    {
        return new FilterF(FilterKind.Highpass, CornerFrequency / SamplingFrequency,
            32, WindowTypes.Blackman, true);
    }
    public static FilterF HighPass(double freq, int size)
    {
        return new FilterF(FilterKind.Highpass, freq, size, WindowTypes.Blackman, false);
    }

    public static FilterF BandPass(RangeD band, int size)
    {
        return new FilterF(FilterKind.Bandpass, band, size, WindowTypes.Blackman, false);
    }

    /// <summary>
    /// Each band edge is divided by the sampling rate, so 1000 to 2000 Hz at 10000 Hz becomes 0.1
    /// to 0.2.
    /// </summary>
    public static FilterF BandPass(RangeD Band, double SamplingFrequency)
    {
        RangeD tmp =
            new(Band.Low / SamplingFrequency,
            Band.High / SamplingFrequency);

        return new FilterF(FilterKind.Bandpass, tmp, 32, WindowTypes.Blackman, true);
    }

    public static FilterF BandStop(RangeD band, int size)
    {
        return new FilterF(FilterKind.Bandstop, band, size, WindowTypes.Blackman, false);
    }

    public static FilterF BandStop(RangeD Band, double SamplingFrequency)
    {
        RangeD tmp =
            new(Band.Low / SamplingFrequency,
            Band.High / SamplingFrequency);

        // The tap count follows the low edge, so a lower stop band gives a longer filter.
        return new FilterF(FilterKind.Bandstop, tmp,
            Math.Max((int)(SamplingFrequency / Band.Low * 8), 8),
            WindowTypes.Blackman, true);
    }

    public FilterF(
        FilterKind type, double rFreq, int tapCount, WindowTypes windowType,
        bool normalise)
    {
        // rFreq is a fraction of the sampling rate and must lie strictly between 0 and 0.5. Any
        // tap count of 8 or more is accepted.
        if (rFreq <= 0)
            throw new ArgumentOutOfRangeException("rFreq", @"Frequency must be > 0");
        if (rFreq >= 0.5)
            throw new ArgumentOutOfRangeException("rFreq",
                @"Frequency must be < 0.5");
        if (tapCount < 8)
            throw new ArgumentOutOfRangeException("tapCount", @"Tap count must be > 8");

        this.tapCount = tapCount;
        double[] pTaps = null;

        switch (type)
        {
            case FilterKind.Lowpass:
                pTaps = new double[tapCount] ;
                // The chosen window is converted and stored in the field before the generator
                // fills pTaps in place.
                this.windowType = Filter.ConvertWindowType(windowType);
                SimpleIoC.Current.Resolve<IFilters>().FIRGenLowpass(
                    rFreq, pTaps, this.windowType, normalise);
                break;
            case FilterKind.Highpass:
                pTaps = new double[tapCount];
                this.windowType = Filter.ConvertWindowType(windowType);
                SimpleIoC.Current.Resolve<IFilters>().FIRGenHighpass(
                    rFreq, pTaps, this.windowType, normalise);
                break;
            default:
                throw new NotSupportedException(string.Format(
                    @"TYPE {0} is not supported", type));
        }

        // The taps are generated in double and narrowed to float, because the state takes float
        // coefficients.
        float[] pCoefficients = new float[pTaps.Length];
        for (int i = 0; i < pCoefficients.Length; ++i)
            pCoefficients[i] = (float)pTaps[i];

        pState = SimpleIoC.Current.Resolve<IFIR32State>();
        pState.Alloc(pCoefficients);
    }

    public FilterF(FilterKind type, RangeD rRange, int tapCount, WindowTypes windowType,
        bool normalise)
    {
        // Only the two outer edges are checked here.
        if (rRange.Low <= 0)
            throw new ArgumentOutOfRangeException("rRange",
                @"Low frequency must be > 0");
        if (rRange.High >= 0.5)
            throw new ArgumentOutOfRangeException("rRange",
                @"High frequency must be < 0.5");
        if (tapCount < 8)
            throw new ArgumentOutOfRangeException("tapCount", @"Tap count must be > 8");

        this.tapCount = tapCount;
        double[] pTaps=null;
        float[] pCoefficients;
        int i;

        switch (type)
        {
            case FilterKind.Bandpass:
                pTaps = new double[tapCount];
                this.windowType = Filter.ConvertWindowType(windowType);
                SimpleIoC.Current.Resolve<IFilters>().FIRGenBandpass(
                    rRange.Low, rRange.High, pTaps, this.windowType, normalise);
                break;
            case FilterKind.Bandstop:
                pTaps = new double[tapCount];
                this.windowType = Filter.ConvertWindowType(windowType);
                SimpleIoC.Current.Resolve<IFilters>().FIRGenBandstop(
                rRange.Low, rRange.High, pTaps, this.windowType, normalise);
                break;
            default:
                throw new NotSupportedException(string.Format(
                @"TYPE {0} is not supported", type));
        }

        pCoefficients = new float[pTaps.Length];
        for (i = 0; i < pCoefficients.Length; ++i)
            pCoefficients[i] = (float)pTaps[i];

        pState = SimpleIoC.Current.Resolve<IFIR32State>();
        pState.Alloc(pCoefficients);
    }

    /// <summary>
    /// The state is disposed only when it implements IDisposable.
    /// </summary>
    ~FilterF()
    {
        if (pState is IDisposable id)
            id.Dispose();
    }

    /// <summary>
    /// The output has the same length as the input.
    /// </summary>
    public SignalF Run(SignalF signal)
    {
        SignalF result = signal.CloneEmpty();

        result.Data = new float[signal.Data.Length];
        // OffsetX is moved back by half the filter length to account for the filter delay. With 32
        // taps and a ScaleX of 0.001 the offset drops by 16 * 0.001 = 0.016.
        result.OffsetX -= (tapCount / 2) * result.ScaleX;
        result.Invalidate();
            
        pState.Run(signal.Data, result.Data);

        return result;
    }
    
    public void ClearDelayLine()
    {
        ClearDelayLine(0);
    }

    /// <summary>
    /// Fills the delay line with tapCount copies of value. The overload without arguments uses
    /// zero.
    /// </summary>
    public void ClearDelayLine(float value)
    {
        float[] pData = new float[tapCount];

        pData.AsSpan().Fill(value);

        pState.SetDelayLine(pData);
    }
}
