/*
 * Defines a double-precision FIR filter contract and one in-file implementation that keeps a delay
 * line and computes each output as the dot product of the taps with the newest inputs. Create
 * picks the implementation. The delay state persists across RunOne and Run calls until
 * ClearDelayLine resets it.
 */
using System;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Signals;

namespace BrivaVik.Filters
{
    /// <summary>
    /// FIR filter class, using double-precision floating-point.
    /// </summary>
    public abstract class FIRD
    {
        public enum FirImplementation
        {
            Unspecified,
            DirectForm,
            Transposed,
            Lattice,
            Symmetric,
            Custom
        }

        public enum ResponseKind
        {
            Low,
            High,
            Band
        }

        public enum ScaleKind
        {
            None,
            Linear,
            Logarithmic,
            Wrapped
        }

        /// <summary>
        /// Unspecified yields the DirectFormFir below, DirectForm yields FirFilter, and every other
        /// value throws NotSupportedException.
        /// </summary>
        public static FIRD Create(double[] h, FirImplementation impl)
        {
            if (impl == FirImplementation.Unspecified)
                return new DirectFormFir(h);
            else if (impl == FirImplementation.DirectForm)
                return new FirFilter(h);
            else throw new NotSupportedException("Request for unsupported implimentation.");
        }

        public abstract int Length { get; set; }

        public abstract double[] Coefficients { get; }
        public abstract double[] DelayLine { get; }

        public abstract double RunOne(double s);

        public abstract double[] Run(double[] signal);
        public abstract SignalD Run(SignalD s);

        public abstract void ClearDelayLine();
        public abstract void ClearDelayLine(double value);
    }
}

internal sealed class DirectFormFir : FIRD
{
    /// <summary>
    /// Taps holds the caller's array itself, not a copy, and Coefficients hands it back out, so
    /// outside edits change the filter.
    /// </summary>
    protected double[] Taps;
    protected double[] Delay;

    public override int Length
    {
        get { return Taps.Length; }
        set { throw new NotSupportedException(); }
    }

    public override double[] Coefficients
    {
        get { return Taps; }
    }

    public override double[] DelayLine
    {
        get { return Delay; }
    }

    /// <summary>
    /// The delay line is as long as the tap array; an empty array makes Taps[0] throw
    /// IndexOutOfRangeException on the first RunOne, or on Run with any input.
    /// </summary>
    public DirectFormFir(double[] h)
    {
        this.Taps = h;
        Delay = new double[h.Length];
    }

    public override double RunOne(double signal)
    {
        double sum;
        int i;

        // The new sample goes into slot 0, the sum is taken, then every slot shifts up by one,
        // dropping the oldest. Example: taps {0.5, 0.5} with inputs 2 then 4 give 1, then 0.5·4 +
        // 0.5·2 = 3.
        Delay[0] = signal;
        sum = Taps[0] * signal;
        for (i = 1; i < Taps.Length; i++)
            sum += Taps[i] * Delay[i];
        for (i = Delay.Length - 2; i >= 0; i--)
            Delay[i + 1] = Delay[i];

        return sum;
    }

    public override double[] Run(double[] a)
    {
        int len = Taps.Length;
        int l = a.Length;
        double[] ret = new double[l];

        for (int x = 0; x < l; x++)
        {
            double s = a[x];
            Delay[0] = s;
            double c = Taps[0] * s;
            for (int i = 1; i < len; i++)
            {
                c += Taps[i] * Delay[i];
            }
            ret[x] = c;

            // Shifting after the sum leaves Delay[i] holding the sample from i steps back when the
            // next input arrives.
            for (int i = len - 2; i >= 0; i--)
            {
                Delay[i + 1] = Delay[i];
            }
        }

        return ret;
    }

    public override SignalD Run(SignalD s)
    {
        // The result takes the input's shape through CloneEmpty, but its data comes from the same
        // delay line, so successive calls continue one stream.
        var ret = s.CloneEmpty() as SignalD;
        ret.Data = Run(s.Data);

        ret.Invalidate();
        return ret;
    }

    public override void ClearDelayLine()
    {
        Array.Clear(Delay, 0, Delay.Length);
    }

    public override void ClearDelayLine(double value)
    {
        ArrayTools.SetValue(Delay, value);
    }
}
