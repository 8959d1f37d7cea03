namespace NoiseVibrationHarshness.Settings;

public enum AxisOrientation
{
    /// <summary>
    /// Positive is zero, so Lateral is the default step.
    /// </summary>
    Positive,
    Negative,

    // the two steps of the accelerometer calibration: the sensor on its side, then upright
    Lateral = Positive,
    Vibrational = Negative
}
