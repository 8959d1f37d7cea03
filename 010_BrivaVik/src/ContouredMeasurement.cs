/*
 * Approximates the integral of a float signal over an X range by summing raw samples from the
 * start index up to, but excluding, the end index. It then scales that sum by ScaleX.
 */
using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;

sealed class SignalIntegrator
{
    double Integrate(SignalF signal, RangeD range)
    {
        if (!signal.RangeX.Includes(range)) throw new ArgumentOutOfRangeException(@"Given range out of bounds.", nameof(range));
        if (signal.ScaleY != 1)
        {
            throw new System.InvalidOperationException(StringResources.GetString(13904));
        }
        if (signal.OffsetY != 0)
        {
            throw new System.InvalidOperationException(StringResources.GetString(14260));
        }

        int index0 = ((Signal)signal).ConvertX(range.Low);
        int index1 = ((Signal)signal).ConvertX(range.High);
        double value = 0;
        for (int i = index0; i < index1; i += 1)
        {
            value += signal.Data[i];
        }

        // Each sample counts as a rectangle ScaleX wide; e.g. samples 1, 2 and 3 with ScaleX 0.5
        // give 3.
        return value * signal.ScaleX;
    }
}
