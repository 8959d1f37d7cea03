/*
 * Converts a signal to SignalF and derives it over all samples with Derive.Run, using a smoothing
 * window set by a time span.
 */
using BrivaVik.Signals;
using System;

namespace BrivaVik.Filters;

public class DeriveFilter
{
    protected double time;

    public DeriveFilter(double time)
    {
        this.time = time;
    }

    public Signal Run(Signal s)
    {
        return Run(SignalF.Convert(s));
    }

    public SignalF Run(SignalF s)
    {
        var r = s.CloneEmpty();

        // Example: time 0.01 and ScaleX 0.002 give 5, raised to 6 because Derive.Run rejects odd
        // counts; a count under 2 makes it throw.
        var count = (int)(Math.Round(time / s.ScaleX));
        if (count % 2 != 0)
        {
            count = count + 1;
        }

        r.Data = Derive.Run(s.Data, 0, s.Data.Length - 1, 0, count);
        r.Scale(1d / s.ScaleX);
        r.Invalidate();
        return r;
    }
}
