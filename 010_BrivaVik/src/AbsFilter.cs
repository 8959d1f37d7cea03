/*
 * Applies Data.AbsI to the samples of an S, I, F or D signal, either on a copy returned by Run or
 * on the passed signal itself in RunI. After the data changes, Invalidate is called on whichever
 * signal was changed.
 */
using System;
using TorleLia.BrivaVik.Core.Signals;
using BrivaVik;
using BrivaVik.Signals;

internal sealed class AbsFilter
{
    public Signal Run(Signal s)
    {
        if (s is SignalS)
        {
            // SignalS is copied through CloneWithGarbageCollection, while the other three types
            // use Clone; AbsI then runs on the copy, not on s.
            var a = ((SignalS) s).CloneWithGarbageCollection();
            a.Data.AbsI();
            a.Invalidate();

            return a;
        }
        if (s is SignalI)
        {
            var a = ((SignalI) s).Clone();
            a.Data.AbsI();
            a.Invalidate();

            return a;
        }
        if (s is SignalF)
        {
            var a = ((SignalF) s).Clone();
            a.Data.AbsI();
            a.Invalidate();

            return a;
        }
        if (s is SignalD)
        {
            var a = ((SignalD) s).Clone();
            a.Data.AbsI();
            a.Invalidate();

            return a;
        }

        // Run rejects any other signal type, whereas RunI returns without changing it.
        throw new NotImplementedException();
    }

    /// <summary>
    /// Uses the same type dispatch as Run, but changes the given signal's own data and returns
    /// nothing.
    /// </summary>
    public void RunI(Signal s)
    {
        if (s is SignalS)
        {
            ((SignalS) s).Data.AbsI();
            s.Invalidate();
            return;
        }
        if (s is SignalI)
        {
            ((SignalI) s).Data.AbsI();
            s.Invalidate();
            return;
        }
        if (s is SignalF)
        {
            ((SignalF) s).Data.AbsI();
            s.Invalidate();
            return;
        }
        if (s is SignalD)
        {
            ((SignalD) s).Data.AbsI();
            s.Invalidate();
        }
    }
}
