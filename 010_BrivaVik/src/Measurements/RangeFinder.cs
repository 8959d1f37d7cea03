/*
 * Finds where a sampled signal's values fall inside a Y range and reports those stretches as
 * X-axis ranges. The Signal entry point picks a typed overload by runtime type. Each overload
 * brings the Y bounds into the sample type where needed, lets ArrayTools.InRange return index
 * ranges over Data, and maps every index range to X units. The result has one RangeD per index
 * range, so an empty index result gives an empty array.
 */
using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BrivaVik.Measurements;

public static class RangeFinder
{

    #region interface

    /// <summary>
    /// The type tests run in this order and the first match chooses the overload; a signal of any
    /// other type gets NotSupportedException.
    /// </summary>
    public static RangeD[] InRange(Signal s, RangeD rangeY)
    {
        if (s is SignalSB)
        {
            return InRange((SignalSB)(object)s, rangeY);
        }
        if (s is SignalB)
        {
            return InRange((SignalB)(object)s, rangeY);
        }
        if (s is SignalS)
        {
            return InRange((SignalS)(object)s, rangeY);
        }
        if (s is SignalUS)
        {
            return InRange((SignalUS)(object)s, rangeY);
        }
        if (s is SignalRS)
        {
            return InRange((SignalRS)(object)s, rangeY);
        }
        if (s is SignalF)
        {
            // Only SignalF narrows the bounds, and it does so by an explicit cast to RangeF rather
            // than through ConvertY.
            return InRange((SignalF)(object)s, (RangeF)rangeY);
        }
        if (s is SignalD)
        {
            return InRange((SignalD)(object)s, rangeY);
        }
        throw new NotSupportedException();
    }

    #endregion

    #region implementation

    public static RangeD[] InRange(SignalSB s, RangeD rangeY)
    {
        RangeI[] i;
        // ConvertY turns the physical Y bounds into a RangeSB, so ArrayTools compares them against
        // Data without converting every sample.
        RangeSB y   = s.ConvertY(rangeY);
        RangeD[] ret;

        i   = ArrayTools.InRange(s.Data, y);
        ret = new RangeD[i.Length];

        for(int k = 0; k < i.Length; k++)
        {
            // Each index n maps to OffsetX + n * ScaleX; with OffsetX 1.0 and ScaleX 0.5, indices
            // 4 and 10 give 3.0 and 6.0.
            ret[k] = s.OffsetX + i[k] * s.ScaleX;
        }

        return ret;
    }

    public static RangeD[] InRange(SignalB s, RangeD rangeY)
    {
        RangeI[] i;
        RangeB   y   = s.ConvertY(rangeY);
        RangeD[] ret;

        i   = ArrayTools.InRange(s.Data, y);
        ret = new RangeD[i.Length];

        for(int k = 0; k < i.Length; k++)
        {
            ret[k] = s.OffsetX + i[k] * s.ScaleX;
        }

        return ret;
    }

    public static RangeD[] InRange(SignalS s, RangeD rangeY)
    {
        RangeI[] i;
        RangeS   y   = s.ConvertY(rangeY);
        RangeD[] ret;

        i   = ArrayTools.InRange(s.Data, y);
        ret = new RangeD[i.Length];

        for(int k = 0; k < i.Length; k++)
        {
            ret[k] = s.OffsetX + i[k] * s.ScaleX;
        }

        return ret;
    }
    public static RangeD[] InRange(SignalRS s, RangeD rangeY)
    {
        RangeI[] i;
        RangeD[] ret;

        // UnwrapC runs before Data is read, so the search sees the data as that call leaves it.
        s.UnwrapC();

        // Unlike the other overloads, this search is limited to the index window that the low and
        // high ends of RangeX convert to through ConvertX.
        i   = ArrayTools.InRange(s.Data, s.ConvertY(rangeY), new RangeI(s.ConvertX(s.RangeX.Low), s.ConvertX(s.RangeX.High)));
        ret = new RangeD[i.Length];

        for(int k = 0; k < i.Length; k++)
        {
            ret[k] = s.OffsetX + i[k] * s.ScaleX;
        }

        return ret;
    }

    public static RangeD[] InRange(SignalUS s, RangeD rangeY)
    {
        RangeI[] i;
        RangeUS  y   = s.ConvertY(rangeY);
        RangeD[] ret;

        i   = ArrayTools.InRange(s.Data, y);
        ret = new RangeD[i.Length];

        for(int k = 0; k < i.Length; k++)
        {
            ret[k] = s.OffsetX + i[k] * s.ScaleX;
        }

        return ret;
    }

    public static RangeD[] InRange(SignalF s, RangeF rangeY)
    {
        RangeI[] i = ArrayTools.InRange(s.Data, rangeY);
        RangeD[] ret;

        ret = new RangeD[i.Length];

        for(int k = 0; k < i.Length; k++)
        {
            ret[k] = s.OffsetX + i[k] * s.ScaleX;
        }

        return ret;
    }

    public static RangeD[] InRange(SignalD s, RangeD rangeY)
    {
        // Double data needs no conversion, so the caller's bounds go straight to ArrayTools.
        RangeI[] i = ArrayTools.InRange(s.Data, rangeY);
        RangeD[] ret;

        ret = new RangeD[i.Length];

        for(int k = 0; k < i.Length; k++)
        {
            ret[k] = s.OffsetX + i[k] * s.ScaleX;
        }

        return ret;
    }

    #endregion

}
