namespace NoiseVibrationHarshness.Gui;

public enum NumberingDirection
{
    Down,

    Right
}
