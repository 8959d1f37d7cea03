/*
 * One channel's read-only analysis output: scaled and unscaled spectra with their data range and
 * units, marker points, normalized road speed and rpm traces, gear, notes, captions and the result
 * sets for reports. It also carries the channel index inherited from IResults.
 */
using System.Collections.Generic;
using MelnoZa.Common;
using Velbebex.Numerics;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.AnalyserUnit;

public interface IVibrationAnalyserAllChannelResults : IResults
{
    string ListViewTitle { get; }

    string TooltipHeader { get; }

    NumericRange<double> DataRange { get; }

    UnitBase FrequencyUnit { get; }

    SIUnitBase UnitBase { get; }

    SignalF Spectrum { get; }

    SignalF UnscaledSpectrum { get; }

    SpectrumMarkerPoints[] MarkerPoints { get; }

    string Notes { get; }

    SignalF NormalizedRoadSpeedDisplay { get; }

    SignalF NormalizedRpmDisplay { get; }

    int Gear { get; }

    IEnumerable<VibrationResultSet> ReportResults { get; }
}
