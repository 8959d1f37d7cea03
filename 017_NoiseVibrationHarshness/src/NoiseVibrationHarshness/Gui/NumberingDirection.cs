namespace NoiseVibrationHarshness.Gui;

public enum NumberingDirection
{
    Down,

    Right,

    // the other names the callers give the same values
    Vertical = Down,
    /// <summary>
    /// BottomToTop equals Down, so both number cells the same way.
    /// </summary>
    BottomToTop = Down,
    Horizontal = Right
}
