/*
 * Pairs a unit with its vibration result set so diagram code can pass both together; both are
 * fixed at construction.
 */
using BrivaVik.Units;

using NoiseVibrationHarshness.AnalyserUnit;



namespace NoiseVibrationHarshness.Gui.Diagram;

public class SensorVibration(UnitBase unit, VibrationResultSet vibrationResultSet)
{
    public UnitBase Unit { get; } = unit;

    public VibrationResultSet VibrationResultSet { get; } = vibrationResultSet;
}
