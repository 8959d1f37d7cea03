namespace NoiseVibrationHarshness.Settings;

public enum AxisOrientation
{
    Positive,
    Negative
}
