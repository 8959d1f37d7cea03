/*
 * What a recording exposes for saving: signals in a SparseArray, marker ranges, rpm, road speed
 * and gear as point series, OBD PID arrays, the covered time range and a microphone flag.
 * MaximumSignalTimeInSeconds is the only settable member.
 */
using System.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Numerics;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.History;

public interface ISignalHistorySavable
{
    int MaximumSignalTimeInSeconds { get; set; }

    SparseArray<Signal> Signals { get; }

    IReadOnlyCollection<NumericRange<double>> SignalMarkers { get; }

    IReadOnlyCollection<Point<double>> Rpm { get; }

    IReadOnlyCollection<Point<double>> RoadSpeed { get; }

    IReadOnlyCollection<Point<double>> Gears { get; }

    IReadOnlyCollection<ObdiiCustomPidArray> ObdiiPids { get; }

    double TimeRange { get; }

    bool UsesMicrophone { get; }
}
