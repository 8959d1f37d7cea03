/*
 * Measurement that is performed on a SignalF and reports a named double result with an SI derived
 * unit. Instances can be compared and cloned.
 */
using BrivaVik.Signals;
using BrivaVik.Units;
using System;

namespace Velbebex.Automotive.SignalMeasurements;

public interface IMeasurement
    : IComparable<IMeasurement>, ICloneable
{
    string Name { get; }

    double Result { get; }

    SIDerivedUnit Unit { get; }

    void PerformMeasurement(SignalF signal);
}
