/*
 * The three accelerometer axes: X = 0, Y = 1, Z = 2.
 */
namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;

public enum Axis
{
    X,
    Y,
    Z
}
