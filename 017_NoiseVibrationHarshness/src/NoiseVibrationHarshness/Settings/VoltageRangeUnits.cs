namespace NoiseVibrationHarshness.Settings;

public enum VoltageRangeUnits
{
    Volts,
    Pascals
}
