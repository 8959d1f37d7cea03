/*
 * Turns a crank sensor signal into a signal of rotation rate over time. Run low-pass filters the
 * input at 1000 Hz and reads tooth times and numbering from CrankSignal.GetInfo. It converts each
 * tooth interval to revolutions per second, smooths the values, and holds each one as a step up to
 * the following crossing. The filter is kept between calls and rebuilt only when the sample rate
 * changes.
 */
using System;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.SignalMeasurements;
using TorleLia.BrivaVik.Core.Signals;
using BrivaVik.Filters;
using BrivaVik.Signals;

namespace Velbebex.Automotive.CrankSensor;

/// <summary>
/// EngSpeed Filter Class
/// </summary>
public class CrankSignalToEngSpeedFilter
{
    /// <summary>
    /// The sampling frequency the filter was created for
    /// </summary>
    private double _cornerFrequency;

    /// <summary>
    /// The Filter Object
    /// </summary>
    private FilterF _filter;

    public double Rpm { get; private set; }

    public CrankSignalInfo Info { get; private set; }

    /// <summary>
    /// To calculate the Engine speed vs time.
    /// </summary>
    public SignalS Run(SignalS s)
    {
        s = SignalS.Convert(Filter(s, 1000));

        CrankSignalInfo cs;
        try
        {
            cs = CrankSignal.GetInfo(s);
        }
        catch (Exception)
        {
            // A failure in GetInfo yields null and clears Rpm and Info instead of throwing.
            Info = null;
            Rpm = 0;
            return null;
        }

        Info = cs;

        Rpm = cs.Rpm;

        var rate = new float[cs.CrossingTime.Length];

        for (var i = 0; i < cs.CrossingTime.Length - 1; i++)
        {
            if (cs.ToothIndex[i + 1] == 0)
            {
                // An interval ending at tooth 0 spans the gap, MissingToothCount + 1 pitches: with
                // 60 teeth, a 3 ms gap with 2 missing gives 3 / 0.003 / 60 ≈ 16.7 rev/s, the same
                // as a 1 ms tooth.
                rate[i] = (float)((cs.MissingToothCount + 1) /
                          (cs.CrossingTime[i + 1] - cs.CrossingTime[i]) / cs.ToothCount);
            }
            else
            {
                rate[i] = (float)(1 / (cs.CrossingTime[i + 1] - cs.CrossingTime[i]) / cs.ToothCount);
            }
        }

        // adjusting for the last case.
        rate[rate.Length - 1] = rate[rate.Length - 2];
        rate = ProcessingFunctions.AverageFilter(rate, 5);

        var crankOut = new SignalF(s.CloneEmpty()) { Data = new float[s.Data.Length] };

        var starter = 0;
        // Samples up to crossing i + 1 take rate[i], so every sample before crossing 3 gets
        // rate[2].
        for (var i = 2; i < (cs.CrossingTime.Length - 1); i++)
        {
            var end = (int)((cs.CrossingTime[i + 1] - s.OffsetX) / s.ScaleX);
            for (var j = starter; j < end; j++)
            {
                crankOut.Data[j] = rate[i];
            }

            starter = end;
        }

        for (var i = starter; i < (crankOut.Data.Length); i++)
        {
            crankOut.Data[i] = rate[rate.Length - 1];
        }

        crankOut.Invalidate();
        return SignalS.Convert(crankOut);
    }

    protected SignalF Filter(Signal s, double cornerFrequency)
    {
        // _cornerFrequency holds the sample rate, and if LowPass throws, the signal is returned
        // unfiltered.
        if (_filter == null || (1.0 / s.ScaleX != _cornerFrequency))
        {
            _cornerFrequency = 1.0 / s.ScaleX;

            try
            {
                _filter = FilterF.LowPass(cornerFrequency, _cornerFrequency);
            }
            catch (Exception)
            {
                return SignalF.Convert(s);
            }
        }

        return _filter.Run(SignalF.Convert(s));
    }
}
