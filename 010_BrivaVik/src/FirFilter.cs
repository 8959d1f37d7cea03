/*
 * Filters doubles with a finite impulse response, one sample or one array at a time, keeping past
 * inputs in a circular delay line. RunOne and both Run overloads share the offset and the delay
 * line, so filter state carries across calls in the order they are made. ClearDelayLine zeroes or
 * fills the stored inputs.
 */
using System;
using BrivaVik.Filters;
using BrivaVik.Signals;

sealed class FirFilter : FIRD
{
    protected double[] Coefficients2;
    protected double[] DelayLine2;
    /// <summary>
    /// Slot for the next input; it drops by one per sample and wraps from 0 to the last slot, so
    /// tap k reads slot (offset + k) mod length.
    /// </summary>
    int offset;
    public override int Length
    {
        get
        {
            return Coefficients2.Length;
        }
        set
        {
            throw new NotSupportedException();
        }
    }
    
    public override double[] Coefficients
    {
        get
        {
            return Coefficients2;
        }
    }
    
    public override double[] DelayLine
    {
        get
        {
            return DelayLine2;
        }
    }

    /// <summary>
    /// Stores the given array without copying and sizes the delay line to match; at least one
    /// coefficient is needed, since RunOne reads index 0.
    /// </summary>
    public FirFilter(double[] a)
    {
        Coefficients2 = a;
        DelayLine2 = new double[a.Length];
        offset = 0;
    }
    
    public override double RunOne(double a)
    {
        DelayLine2[offset] = a;

        double sum = Coefficients2[0] * a;
        // Taps below wrap lie after offset and the rest wrap to the front; e.g. with length 4 and
        // offset 1, taps 1 and 2 read slots 2 and 3, and tap 3 reads slot 0.
        int wrap = Coefficients2.Length - offset;
        int k = 1;
        while (k < wrap)
        {
            sum += Coefficients2[k] * DelayLine2[k + offset];
            k += 1;
        }
        
        while (k < Coefficients2.Length)
        {
            sum += Coefficients2[k] * DelayLine2[k - wrap];
            k += 1;
        }
        
        if (offset == 0)
        {
            offset = DelayLine2.Length - 1;
        }
        else
        {
            offset -= 1;
        }
        return sum;
    }

    public override double[] Run(double[] a)
    {
        int count = a.Length;
        double[] result = new double[count];

        for (int i = 0; i < count; i += 1)
        {
            double x = a[i];
            DelayLine2[offset] = x;
            double sum = Coefficients2[0] * x;
            int wrap = Coefficients2.Length - offset;
            int k = 1;
            while (k < wrap)
            {
                sum += Coefficients2[k] * DelayLine2[k + offset];
                k += 1;
            }

            while (k < Coefficients2.Length)
            {
                sum += Coefficients2[k] * DelayLine2[k - wrap];
                k += 1;
            }

            result[i] = sum;
            if (offset == 0)
            {
                offset = DelayLine2.Length - 1;
            }
            else
            {
                offset -= 1;
            }
        }
        return result;
    }

    public override SignalD Run(SignalD s)
    {
        SignalD a = s.CloneEmpty();
        a.Data = Run(s.Data);
        a.Invalidate();
        return a;
    }

    public override void ClearDelayLine()
    {
        Array.Clear(DelayLine2, 0, DelayLine2.Length);
    }
    
    public override void ClearDelayLine(double startValue)
    {
        BrivaVik.ArrayTools.SetValue(DelayLine2, startValue);
    }
}
