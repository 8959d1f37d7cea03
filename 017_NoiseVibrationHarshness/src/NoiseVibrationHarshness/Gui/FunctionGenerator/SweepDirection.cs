namespace NoiseVibrationHarshness.Gui.FunctionGenerator;

public enum SweepDirection
{
    Up,
    Down
}
