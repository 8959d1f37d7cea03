/*
 * Whether a triaxial input's voltage is over range. NotOverRange is 0, so it is the default value.
 */
namespace NoiseVibrationHarshness;

public enum TriaxialVoltageOverRangeState
{
    NotOverRange,
    OverRange
}
