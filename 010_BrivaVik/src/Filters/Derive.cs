using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Linq;

namespace BrivaVik.Filters;

public static class Derive
{
    public enum DeriveMode
    {
        Default = 0,
    }

    /// <summary>
    /// Calculates the derivation of <paramref name="a"/> within [<paramref name="start"/>,<paramref name="end"/>].
    /// The derivation is calculated at every sample of the signal. The calculation is symmetric, i.e. the signal must be
    /// defined before <paramref name="start"/> and after <paramref name="end"/>. The calculation is done with smoothing,
    /// to filter higher frequency components. The smoothing is done via a moving average window of <paramref name="count"/> samples
    /// </summary>
    /// <exception cref="ArgumentNullException">
    /// Thrown if the signals is null
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown if start is smaller 0, end is not smaller than the signals length, count is odd or count is smaller 2
    /// </exception>
    /// <exception cref="ArgumentException">
    /// Thrown if mode is not defined in DeriveMode enum, or end smaller than start
    /// </exception>
    /// <param name="a">Signal data, which is to be derived </param>
    /// <param name="start">Start position, to begin the derivation </param>
    /// <param name="end">End position, where to stop the derivation</param>
    /// <param name="mode">Deriviation mode, see <see cref="DeriveMode"/></param>
    /// <param name="count">Count of averaging samples for smoothing</param>
    public static float[] Run(float[] a, int start, int end, DeriveMode mode, int count)
    {
        // argument check
        if (a == null) throw new ArgumentNullException(nameof(a));
        if (!Enum.IsDefined(typeof(DeriveMode), mode)) throw new ArgumentException("unknown mode");
        if (start < 0) throw new ArgumentOutOfRangeException(nameof(start));
        if (end >= a.Length) throw new ArgumentOutOfRangeException(nameof(end));
        if (end < start) throw new ArgumentException("Start must be smaller than end");
        if (count < 2) throw new ArgumentOutOfRangeException(nameof(count));
        if (count % 2 != 0) throw new ArgumentOutOfRangeException(nameof(count), "count must be a multiple of 5");

        int e;
        // count is checked to be even, so the window splits into two equal halves; count 6 gives
        // halfcount 3.
        var halfcount = count / 2;

        float sum = 0f;
        // Primes the running sum with the first halfcount samples from start, so the first
        // smoothed value already looks ahead.
        for (var i = start; i < start + halfcount; i += 1)
        {
            sum = sum + a[i];
        }
        var b = new float[a.Length];

        // Ramp-in: the window grows by one sample per step, and the divisor equals the samples
        // summed; halfcount 3 divides by 4, 5 and 6.
        for (var i = start; i < start + halfcount; i += 1)
        {
            sum = sum + a[i + halfcount];
            b[i] = sum / ((i - start) + halfcount + 1);
        }

        // Exclusive bound: for every i below e, the look-ahead a[i + halfcount] still lies at or
        // before end.
        e = end - halfcount + 1;

        for (var i = start + halfcount; i < e; i += 1)
        {
            sum = sum - a[i - halfcount];
            sum = sum + a[i + halfcount];
            b[i] = sum / count;
        }

        // Ramp-out: samples are only dropped, so the divisor shrinks from count - 1 down to
        // halfcount at end.
        for (var i = e; i <= end; i += 1)
        {
            sum = sum - a[i - halfcount];
            b[i] = sum / (end - i + halfcount);
        }

        var deriv = new float[a.Length];
        // Clamps the range so b[i - halfcount] and b[i + halfcount] stay inside the array; deriv
        // stays zero outside it.
        e = Math.Min(end, a.Length - halfcount - 1);
        var s = Math.Max(start, halfcount);

        for (var i = s; i <= e; i += 1)
        {
            try
            {
                // Difference of smoothed values count samples apart, divided by that distance;
                // count 4 gives (b[i+2] - b[i-2]) / 4.
                deriv[i] = ((b[i + halfcount]) - (b[i - halfcount])) / count;
            }
            catch (Exception ex)
            {
            }
        }

        return deriv;
    }
}
