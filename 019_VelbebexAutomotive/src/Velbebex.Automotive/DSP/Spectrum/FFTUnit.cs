/*
 * Turns time signals into spectra. The static path windows a copy and transforms it at a
 * power-of-two length derived from twice its size, with a transform made and disposed per call.
 * The instance path reuses one transform built in the constructor: it truncates the input to the
 * window size, windows it, zero-pads it, transforms it and scales the result. The instance owns
 * that transform and frees it in Dispose, so ForwardTransform2 must not run after disposal.
 */
using Velbebex.Common;
using Velbebex.Interfaces.Performance;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using RDFTF = BrivaVik.RealDft;

namespace Velbebex.Automotive.DSP.Spectrum;

public class FFTUnit : IDisposable
{
    private readonly int size;
    private readonly RDFTF transform;
    private bool disposed;

    public FFTUnit(int requiredNumberOfBins)
    {
        Tracer.WriteInfo($"FFTUnit created with size {requiredNumberOfBins}", "", true, false);
        size = requiredNumberOfBins;
        transform = new(size);
    }

    public static ZignalF ForwardTransform(SignalF signal, WindowType signalWindowingType)
    {
        SignalF windowed = Window(signal, signalWindowingType);
        return ForwardTransformCore(windowed);
    }

    public static SignalF Magnitude(ZignalF fft) => ZignalF.Magnitude(fft);

    public static SignalF MagnitudeTransform(SignalF signal, WindowType signalWindowingType)
    {
        ZignalF fft = ForwardTransform(signal, signalWindowingType);
        return Magnitude(fft);
    }

    public SignalF ForwardTransform2(SignalF signal, WindowType signalWindowingType, UnitBase frequencyUnit)
    {
        // The window size comes from the transform length, so one FFTUnit always produces spectra
        // of the same size.
        int windowSize = FFT.GetNearestPow2(transform.Length);
        SignalF padded;
        SignalF result;
        float normalise;

        signal = ConditionSize(signal, windowSize);
        SignalF applyWindow = Window(signal, signalWindowingType);
        padded = Pad(applyWindow, windowSize);
        // Uses the truncated length, not the caller's, so with 1000 samples padded to 1024 the
        // divisor is FullScaleUnit*1000/1024, which offsets the zeros that padding adds.
        normalise = (Configuration.FullScaleUnit * signal.Length) / padded.Length;
        result = transform.Run(padded, frequencyUnit);
        IMaths maths = SimpleIoC.Current.Resolve<IMaths>();
        maths.DivideByConstant(result.Data, normalise);
        // Invalidate follows the in-place division of Data.
        result.Invalidate();
        return result;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            // The flag is set first, so a second Dispose call does nothing.
            disposed = true;
            if (disposing)
            {
                RDFTF fft = transform;
                if (fft == null)
                    return;
                fft.Dispose();
            }
        }
    }

    private static SignalF ConditionSize(SignalF signal, int size)
    {
        SignalF result = signal;
        // Signals no longer than the window are returned as the same instance; only longer ones
        // are cloned before trimming, leaving the caller's signal unchanged.
        if (size < signal.Data.Length)
        {
            SignalF truncated = signal.Clone();
            int count = signal.Data.Length - size;
            truncated.TruncateRight(count);
            result = truncated;
        }
        return result;
    }

    private static float[] GenerateWindowCoefficients(int size)
    {
        float[] values = new float[size];
        // Spans the cosine terms from n=0 to n=size-1 over one full period of the base term.
        double step = Math.PI / (size - 1);
        for (int n = 0; n < size; ++n)
        {
            double t1 = 1.93 * Math.Cos(2.0 * step * n);
            double t2 = 1.29 * Math.Cos(4.0 * step * n);
            double t3 = 0.388 * Math.Cos(6.0 * step * n);
            double t4 = 0.028 * Math.Cos(8.0 * step * n);
            values[n] = (float)(1.0 - t1 + t2 - t3 + t4);
        }
        return values;
    }

    private static SignalF Window(SignalF signal, WindowType windowType) => Window(signal, 0, signal.Length, windowType);

    private static SignalF Window(SignalF signal, int offset, int length, WindowType windowType)
    {
        // Works on a copy, so windowing never alters the input signal.
        SignalF windowed = (SignalF)signal.CloneEmpty(length);
        System.Array.Copy(signal.Data, offset, windowed.Data, 0, length);
        windowed.ScaleX = signal.ScaleX;
        windowed.Invalidate();
        FrequencyWindow(windowed, windowType);
        return windowed;
    }

    private static void FrequencyWindow(SignalF signal, WindowType windowType)
    {
        // A rectangle window leaves the samples as they are.
        if (windowType == WindowType.Rectangle)
            return;
        int length = signal.Length;
        float[] values = Array.Empty<float>();
        switch (windowType)
        {
            case WindowType.Hann:
                values = new float[length];
                // Filling with ones first makes the windowing call yield the bare Hann
                // coefficients, which are then multiplied into the signal.
                for (int i = 0; i < length; i++) values[i] = 1;
                SimpleIoC.Current.Resolve<IWindowingFunctions>().ApplyHannWindowing(values);
                break;

            case WindowType.FlatTop:
                values = GenerateWindowCoefficients(length);
                break;
        }
        SimpleIoC.Current.Resolve<IMaths>().Multiply(values, signal.Data, length);
    }

    private static SignalF Pad(SignalF signal, int size)
    {
        SignalF result = signal;
        // Only a shorter signal is cloned and extended; equal or longer signals are returned
        // unchanged.
        switch (signal.Data.Length.CompareTo(size))
        {
            case -1:
                result = signal.Clone();
                result.ExtendRight(size - signal.Data.Length);
                break;
        }
        return result;
    }

    private static ZignalF ForwardTransformCore(SignalF source)
    {
        SignalF signal = source.Clone();
        // The length is GetNearestPow2 of twice the sample count, and the copy is trimmed or
        // extended to match it.
        int length = FFT.GetNearestPow2(signal.Length * 2);
        using RDFTF fft = new(length);
        if (length < signal.Data.Length)
            signal.TruncateRight(signal.Data.Length - length);
        else if (length > signal.Data.Length)
            signal.ExtendRight(length - signal.Data.Length);
        return fft.Forward(signal);
    }
}
