/*
 * Estimates the low and high levels of a square-wave signal from histograms of its sample values.
 * Other signal types are converted to SignalS first. The SignalS overload finds peaks in a 49-bin
 * histogram, refines them against a 50-bin one, and returns RangeD.NaN when the peaks do not match
 * a two-level pattern.
 */
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BrivaVik.Measurements;

public static class SquareWave
{

    #region interface

    public static RangeD GetRange(Signal s)
    {
        if (s is SignalS)
        {
            return GetRange((SignalS)(object)s);
        }
        return GetRange(SignalS.Convert(s));
    }

    public static RangeD GetRange(SignalS s)
    {
        SignalF ds;
        Signal  h;
        PointD[] peakPositions;
        // The Y span is widened by 20% of its length on each side, so RangeY 0..10 gives r =
        // -2..12 with length 14.
        RangeD r = new RangeD(s.RangeY.Low - s.RangeY.Length * 0.2, s.RangeY.High + s.RangeY.Length * 0.2);

        h = Histogram.Calculate((Signal)s, r, 50, Histogram.CalculationModes.Samples, Histogram.OutputScaling.Normalized);
        ds = SignalF.Convert(Histogram.Calculate((Signal)s, r, 49, Histogram.CalculationModes.Samples, Histogram.OutputScaling.Normalized));
        SignalF.Convert(h);

        peakPositions = TurningPoints.FindMaxima(ds, 0.1);

        if(peakPositions.Length == 2)
        {
            // Each peak is refined to the highest point of the 50-bin histogram within r.Length/20
            // of it (0.7 for length 14), clipped to h.RangeX; the result keeps peak order.
            double r1 = TurningPoints.FindMaximum(h, h.RangeX.Intersection(new RangeD(peakPositions[0].X - r.Length / 20.0, peakPositions[0].X + r.Length / 20.0))).X;
            double r2 = TurningPoints.FindMaximum(h, h.RangeX.Intersection(new RangeD(peakPositions[1].X - r.Length / 20.0, peakPositions[1].X + r.Length / 20.0))).X;
            return new RangeD(r1, r2);
        }
        else if(peakPositions.Length == 1 && peakPositions[0].Y > 0.25)
        {
            PointD[] ps = TurningPoints.FindMaxima(ds);
            PointD[] peaks = ArrayTools.Sort(ps, PointD.Comparisons.ByYDescending);

            if(peaks.Length >= 2)
            {
                // The two tallest maxima are accepted only if their heights sum above 0.99 and any
                // third stays below 0.0162.
                if(peaks[0].Y + peaks[1].Y > 0.99)
                {
                    if(peaks.Length == 2)
                    {
                        return new RangeD(System.Math.Min(peaks[0].X, peaks[1].X), System.Math.Max(peaks[0].X, peaks[1].X));
                    }
                    else if(peaks[2].Y < 0.0162)
                    {
                        return new RangeD(System.Math.Min(peaks[0].X, peaks[1].X), System.Math.Max(peaks[0].X, peaks[1].X));
                    }
                }
            }
        }

        return RangeD.NaN;
    }

    #endregion

}
