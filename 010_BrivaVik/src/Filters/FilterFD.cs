#region Imports
using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Interfaces.Performance;
using Velbebex;
#endregion

namespace BrivaVik.Filters;

/// <summary>
/// Same interface as FilterF, but the taps stay double and go to an IFIR6432State; input and output
/// samples are float.
/// </summary>
public class FilterFD
{
    protected IFIR6432State _pSpec;
    protected int tapCount;
    protected WindowType windowType;

    #region Low- and Highpass Filter Constructors

    /// <summary>
    /// FIR lowpass filter implementation.
    /// Specify Corner Frequency and Sampling Frequency in Hz.
    /// </summary>
    public static FilterFD LowPass(
        double CornerFrequency, double SamplingFrequency)
    {
        // Tap count scales with the frequency ratio and is at least 8. Corner 50 Hz at 1000 Hz
        // sampling gives rFreq 0.05 and 160 taps.
        return new FilterFD(FilterKind.Lowpass, CornerFrequency / SamplingFrequency,
            Math.Max((int)(SamplingFrequency / CornerFrequency * 8), 8),
            WindowTypes.Blackman, true);
    }

    /// <summary>
    /// FIR highpass filter implementation.
    /// Specify Corner Frequency and Sampling Frequency in Hz.
    /// </summary>
    public static FilterFD HighPass(
        double CornerFrequency, double SamplingFrequency)
    {
        // Uses a fixed 32 taps, whatever the corner frequency.
        return new FilterFD(
            FilterKind.Highpass, CornerFrequency / SamplingFrequency,
            32, WindowTypes.Blackman, true);
    }
    #endregion

    #region (Band Pass Filter Constructors) and (Band Stop Filter Constructors)
    /// <summary>
    /// FIR Bandpass filter implementation.
    /// </summary>
    /// <param name="Band">Frequency range of the band that will pass through the filter 
    /// (Low Cutoff Frequency, High Cutoff Frequency)</param>
    /// <param name="SamplingFrequency">Frequency that the data being fed into the filter is sampled at.</param>
    public static FilterFD BandPass(RangeD Band, double SamplingFrequency)
    {
        // Band edges in Hz are divided by the sampling rate, and both results must fall between 0
        // and 0.5. For example, 10–200 Hz at 1000 Hz gives 0.01–0.2.
        RangeD tmp =
            new(Band.Low / SamplingFrequency,
            Band.High / SamplingFrequency);

        return new FilterFD(FilterKind.Bandpass, tmp, 32, WindowTypes.Blackman, true);
    }

    /// <summary>
    /// FIR Bandstop filter implementation.
    /// </summary>
    /// <param name="Band">Frequency range of the stop band (Low Cutoff Frequency, High Cutoff Frequency)</param>
    /// <param name="SamplingFrequency">Frequency that the data being fed into the filter is sampled at</param>
    public static FilterFD BandStop(RangeD Band, double SamplingFrequency)
    {
        RangeD tmp =
            new(Band.Low / SamplingFrequency,
            Band.High / SamplingFrequency);

        // Also uses a fixed 32 taps, unlike FilterF.BandStop, which sizes the filter from the low
        // band edge.
        return new FilterFD(FilterKind.Bandstop, tmp, 32, WindowTypes.Blackman, true);
    }
    #endregion

    /// <summary>
    /// Create a FIR lowpass/highpass filter by number of taps.
    /// </summary>
    public FilterFD(
        FilterKind type, double rFreq, int tapCount, WindowTypes windowType,
        bool normalise)
    {
        // rFreq is relative to the sampling rate and must lie strictly between 0 and 0.5; tapCount
        // must be at least 8.
        if (rFreq <= 0)
            throw new ArgumentOutOfRangeException("rFreq", @"Frequency must be > 0");
        if (rFreq >= 0.5)
            throw new ArgumentOutOfRangeException("rFreq", @"Frequency must be < 0.5");
        if (tapCount < 8)
            throw new ArgumentOutOfRangeException("tapCount", @"Tap count must be > 8");

        this.tapCount = tapCount;
        double[] pTaps=null;

        // Only Lowpass and Highpass reach the tap generator. Any other kind throws before state is
        // allocated.
        switch (type)
        {
            case FilterKind.Lowpass:
                pTaps = new double[tapCount] ;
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

        this._pSpec = SimpleIoC.Current.Resolve<IFIR6432State>();
        // The double taps go to the state directly, with no float narrowing.
        this._pSpec.Alloc(pTaps);
    }

    /// <summary>
    /// Create a FIR bandpass/bandstop filter by number of taps.
    /// </summary>
    public FilterFD(FilterKind type, RangeD rRange, int tapCount, WindowTypes windowType,
        bool normalise)
    {
        // Only the outer edges are checked: Low must be above 0 and High below 0.5.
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
            
        // This overload accepts only Bandpass and Bandstop.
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

        this._pSpec = SimpleIoC.Current.Resolve<IFIR6432State>();
        this._pSpec.Alloc(pTaps);
    }

    /// <summary>
    /// The class has no Dispose method, so the state is freed only at finalization.
    /// </summary>
    ~FilterFD()
    {
        ((IDisposable)_pSpec)?.Dispose();
    }

    public SignalF Run(SignalF signal)
    {
        SignalF result = signal.CloneEmpty();

        // Shifts the time axis back by tapCount / 2 samples. The offset is adjusted before Data is
        // assigned.
        result.OffsetX -= (tapCount / 2) * result.ScaleX;
        result.Invalidate();

        // The output has the same length as the input.
        result.Data = new float[signal.Data.Length];
        _pSpec.Run(signal.Data, result.Data);

        return result;
    }

    public void ClearDelayLine()
    {
        ClearDelayLine(0);
    }

    /// <summary>
    /// Presets every delay-line entry to value, as if the input had held it before the next Run.
    /// </summary>
    public void ClearDelayLine(float value)
    {
        float[] pData = new float[tapCount];

        pData.AsSpan().Fill(value);

        _pSpec.SetDelayLine(pData);
    }
}
