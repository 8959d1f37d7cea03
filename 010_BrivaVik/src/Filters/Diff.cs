/*
 * Turns S, I, F or D signals into their sample-to-sample difference via ArrayTools.Diff, dividing
 * the Y scale by ScaleX so the result reads as change per X unit.
 */
using System;
using BrivaVik.Signals;

namespace BrivaVik.Filters;

public class Diff
{
    private int avgCount;

    public Diff()
    {
        avgCount = 1;
    }

    public Diff(int avgCount)
    {
        this.avgCount = avgCount;
    }

    public Signal Run(Signal s)
    {
        if (s is SignalS)
            return Run((SignalS)s);
        if (s is SignalI)
            return Run((SignalI)s);
        if (s is SignalF)
            return Run((SignalF)s);
        if (s is SignalD)
            return Run((SignalD)s);
        // Types other than the four listed are rejected, and the message names the runtime type.
        throw new NotImplementedException("Diff for signal of type " + s.GetType() + " not supported");
    }

    public SignalS Run(SignalS s)
    {
        // The result is sized one sample shorter than the input, and its Y scale is ScaleY /
        // ScaleX; for example, ScaleY 0.5 and ScaleX 0.01 give 50.
        var r = new SignalS(s.Data.Length - 1, s.ScaleX, s.ScaleY / s.ScaleX)
        {
            Data = ArrayTools.Diff(s.Data),
        };

        r.Invalidate();
        return r;
    }

    public SignalI Run(SignalI s)
    {
        var r = new SignalI(s.Data.Length - 1, s.ScaleX, s.ScaleY / s.ScaleX)
        {
            Data = ArrayTools.Diff(s.Data),
        };

        r.Invalidate();
        return r;
    }

    public SignalF Run(SignalF s)
    {
        var r = s.CloneEmpty();
        r.Data = new float[s.Data.Length - 1];
        r.Data = ArrayTools.Diff(s.Data);
        // SignalF starts from an empty clone of the input, so the division by ScaleX goes through
        // Scale rather than a constructor argument.
        r.Scale(1 / s.ScaleX);
        r.Invalidate();
        return r;
    }

    public SignalD Run(SignalD s)
    {
        // SignalD gets its division by ScaleX through Scale, not a ScaleY constructor argument.
        var r = new SignalD(s.Data.Length - 1, s.ScaleX)
        {
            Data = ArrayTools.Diff(s.Data),
        };

        r.Scale(1 / s.ScaleX);
        r.Invalidate();
        return r;
    }
}
