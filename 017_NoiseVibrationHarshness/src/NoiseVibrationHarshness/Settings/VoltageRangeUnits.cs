namespace NoiseVibrationHarshness.Settings;

public enum VoltageRangeUnits
{
    Volts,
    Pascals,

    // the other names the callers give the same values
    Pa = Pascals,
    Sound = Pascals
}
