/*
 * Builds sampled sine, cosine and sinc signals in three parallel forms: GeneratorS fills SignalS
 * with short samples, GeneratorI fills SignalI with int samples, and GeneratorF fills SignalF with
 * float samples. Sin and Cos derive a sample step from the sampling frequency and size the signal
 * as the duration divided by that step. They then write a quantized value at each index the loop
 * visits. Sinc spreads numSamples points across a RangeD from its Low end and evaluates a private
 * SincValue helper at the visited points. The classes share no state and differ only in sample
 * type and scaling.
 */
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;

namespace BrivaVik;

/// <summary>
/// Short-sample generators: stored values are multiplied by Constants.up(5), and the signal is
/// constructed with Amplitude divided by that same factor as its third argument.
/// </summary>
public static class GeneratorS
{
    public static SignalS Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
    {
        int l;
        SignalS s;
        double w;
        int i = Constants.um(0);

        // h is the sample spacing; Length / h is then truncated toward zero, so a duration that is
        // not a whole number of steps loses its final partial step.
        double h = Constants.up(2) / SamplingFrequency;

        // Incrementing sampling time

        l = (int)(Length / h);
        s = new SignalS(l, h, Amplitude / Constants.up(5));
        w = Constants.up(6) * Frequency;

        for (; i < l; i += Constants.um(2))
        {
            // The angle uses i / SamplingFrequency rather than i * h, and Phase is subtracted, so
            // a positive Phase shifts the wave later in time. The cast to short truncates toward
            // zero.
            s.Data[i] = (short)(Constants.up(5) * (Math.Sin((w * i) / SamplingFrequency - Phase)));
        } // Calculate and quantize the signal

        return s;
    }

    public static SignalS Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
    {
        int l;
        SignalS s;
        double w;
        int i = Constants.um(0);

        double h = Constants.up(2) / SamplingFrequency;

        // Incrementing sampling time

        l = (int)(Length / h);
        s = new SignalS(l, h, Amplitude / Constants.up(5));
        w = Constants.up(6) * Frequency;

        for (; i < l; i += Constants.um(2))
        {
            s.Data[i] = (short)(Constants.up(5) * (Math.Cos((w * i) / SamplingFrequency - Phase)));

        } // Calculate and quantize the signal

        return s;
    }

    public static SignalS Sinc(RangeD r, int numSamples)
    {
        SignalS s;
        int i = Constants.um(0);

        // The range length is converted to double before dividing, so h can be fractional; with
        // numSamples of zero, h is not finite and the loop body never runs.
        double h = (double)r.Length / numSamples;

        // Incrementing sampling time

        s = new SignalS(numSamples, h, Constants.up(7));


        for (; i < numSamples; i += Constants.um(2))
        {
            // Positions are computed from i directly rather than accumulated, so rounding error
            // does not build up across the loop.
            s.Data[i] = GeneratorS.SincValue(r.Low + i * h);
        } // Calculate and quantize the signal

        return s;
    }

    private static short SincValue(double x)
    {
        // The exact comparison catches the single point where Math.Sin(x) / x would divide by
        // Constants.up(0), returning a fixed constant there instead.
        if (x == Constants.up(0))
            return (short)Constants.um(20);
        return (short)(Constants.up(5) * Math.Sin(x) / x);
    }
}
/// <summary>
/// Int-sample counterpart of GeneratorS with the same steps, scaling samples by Constants.up(8) and
/// building the signal with Amplitude divided by that factor.
/// </summary>
public static class GeneratorI
{
    public static SignalI Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
    {
        int l;
        SignalI t;
        double w;
        int i = Constants.um(0);

        double h = Constants.up(2) / SamplingFrequency;

        // Incrementing sampling time

        l = (int)(Length / h);
        t = new SignalI(l, h, Amplitude / Constants.up(8));
        w = Constants.up(6) * Frequency;

        for (; i < l; i += Constants.um(2))
        {

            t.Data[i] = (int)(Constants.up(8) * (Math.Sin((w * i) / SamplingFrequency - Phase)));
        } // Calculate and quantize the signal

        return t;
    }

    public static SignalI Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
    {
        int l;
        SignalI t;
        double w;  
        int i = Constants.um(0);

        double h = Constants.up(2) / SamplingFrequency;

        // Incrementing sampling time

        l = (int)(Length / h);
        t = new SignalI(l, h, Amplitude / Constants.up(8));
        w = Constants.up(6) * Frequency;

        for (; i < l; i += Constants.um(2))
        {

            t.Data[i] = (int)(Constants.up(8) * (Math.Cos((w * i) / SamplingFrequency - Phase)));
        }

        return t;
    }

    public static SignalI Sinc(RangeD r, int numSamples)
    {
        SignalI t;
        int i = Constants.um(0);

        // Unlike GeneratorS.Sinc there is no explicit cast here, so the type of this division
        // follows RangeD.Length.
        double h = r.Length / numSamples;

        // Incrementing sampling time

        t = new SignalI(numSamples, h, Constants.up(9));


        for (; i < numSamples; i += Constants.um(2))
        {
            t.Data[i] = GeneratorI.SincValue(r.Low + i * h);
        }

        return t;
    }

    /// <summary>
    /// Same guard as the short version, returning Constants.um(27) at the excluded point and
    /// otherwise truncating the scaled quotient to int.
    /// </summary>
    private static int SincValue(double x)
    {
        if (x == Constants.up(0))
            return Constants.um(27);
        return (int)(Constants.up(8) * (Math.Sin(x)) / x);
    }
}
/// <summary>
/// Float-sample version: SignalF is built from only count and step, and Amplitude multiplies each
/// value directly.
/// </summary>
public static class GeneratorF
{
    public static SignalF Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
    {
        int l;
        SignalF f;
        double w;  
        int i = Constants.um(0);

        double h = Constants.up(2) / SamplingFrequency;

        // Incrementing sampling time

        l = (int)(Length / h);
        f = new SignalF(l, h);
        w = Constants.up(6) * Frequency;

        for (; i < l; i += Constants.um(2))
        {

            f.Data[i] = (float)(Amplitude * (Math.Sin((w * i) / SamplingFrequency - Phase)));
        }

        return f;
    }

    public static SignalF Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
    {
        int l;
        SignalF f;
        double w;
        int i = Constants.um(0);

        double h = Constants.up(2) / SamplingFrequency;

        // Incrementing sampling time

        l = (int)(Length / h);
        f = new SignalF(l, h);
        w = Constants.up(6) * Frequency;

        for (; i < l; i += Constants.um(2))
        {
            f.Data[i] = (float)(Amplitude * (Math.Cos((w * i) / SamplingFrequency - Phase)));
        }

        return f;
    }

    public static SignalF Sinc(RangeD r, int numSamples)
    {
        SignalF f;
        int i = Constants.um(0);

        double h = r.Length / numSamples;

        // Incrementing sampling time

        f = new SignalF(numSamples, h);


        for (; i < numSamples; i += Constants.um(2))
        {
            f.Data[i] = GeneratorF.SincValue(r.Low + i * h);
        }

        return f;
    }

    private static float SincValue(double x)
    {
        // Float sinc values are unscaled Math.Sin(x) / x narrowed to float, with Constants.uo(2)
        // at the excluded point.
        if (x == Constants.up(0))
            return Constants.uo(2);
        return (float)(Math.Sin(x) / x);
    }
}
