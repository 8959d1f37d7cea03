namespace NoiseVibrationHarshness.Gui.FunctionGenerator;

public enum SweepDirection
{
    /// <summary>
    /// ToString on an aliased value may return either name, so compare values rather than names.
    /// </summary>
    Up,
    Down,

    // the other names the callers give the same values
    Upwards = Up,
    Downwards = Down
}
