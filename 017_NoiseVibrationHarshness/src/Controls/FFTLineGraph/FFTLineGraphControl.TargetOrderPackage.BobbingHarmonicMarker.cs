/*
 * Carries the data for drawing one harmonic marker as a mutable value type.
 */
using System.Drawing;

using NoiseVibrationHarshness.Vibrations;

using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

/// <summary>
/// Two markers are equal only when all five properties match.
/// </summary>
public record struct BobbingHarmonicMarker
{
	public UnitBase Unit { get; set; }

	public float Frequency { get; set; }

	public string Code { get; set; }

	public Color Color { get; set; }

	public Vibration Id { get; set; }
}
