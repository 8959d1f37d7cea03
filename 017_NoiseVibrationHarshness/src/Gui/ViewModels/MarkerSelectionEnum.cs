/*
 * Names the two limits, lower and upper, an inactive position can take.
 */
namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

public enum InactivePosition
{
    LowerLimit,
    UpperLimit
}
