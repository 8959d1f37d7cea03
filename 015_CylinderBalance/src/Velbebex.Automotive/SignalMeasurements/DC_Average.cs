using System;
using Velbebex.Automotive.DSP;
using BrivaVik.Signals;

namespace Velbebex.Automotive.SignalMeasurements;

/// <summary> Calculates the average or mean of values </summary>
public class DC_Average
{
    /// <summary> Result of the measurement operation </summary>
    public double Result { get; private set; }

    /// <summary> 
    /// Calculates the average value of specified signal.
    /// </summary>
    /// <param name="signal"> Signal <see cref="SignalF"/> </param>
    /// <returns>
    /// Average value of specified signal.
    /// </returns>
    public static double Measurement(SignalF signal) => Measurement(signal, 0, signal.Length);

    /// <summary>
    /// Performs the measurement operation.
    /// </summary>
    /// <param name="signal"> Signal <see cref="SignalF"/> </param>
    /// <param name="start"> Start </param>
    /// <param name="end"> End </param>
    /// <returns>
    /// Average Value.
    /// </returns>
    public static double Measurement(SignalF signal, int start, int end)
    {
        // Only a reversed range is rejected. Equal bounds pass through, and the bounds are not
        // checked against the signal length here.
        if (start > end)
        {
            throw new InvertedRangeException(start, end);
        }

        return StatsClass.CalculateMean(signal.Data, start, end);
    }

    /// <summary>
    /// Performs the measurement operation.
    /// </summary>
    /// <param name="signal"> Signal <see cref="SignalF"/> </param>
    public void PerformMeasurement(SignalF signal) => Result = Measurement(signal);

    /// <summary>
    /// A shallow copy, so Result is copied with it.
    /// </summary>
    public object Clone() => MemberwiseClone();

    public int CompareTo(DC_Average other)
    {
        throw new NotImplementedException();
    }

}
