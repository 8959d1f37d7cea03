/*
 * Pairs an axis range with its unit; equal when both match.
 */
using System;

using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public record Axis(RangeD Range, UnitBase Units);
