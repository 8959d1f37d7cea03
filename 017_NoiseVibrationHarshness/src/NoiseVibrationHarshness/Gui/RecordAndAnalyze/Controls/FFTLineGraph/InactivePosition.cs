namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public enum InactivePosition
{
    /// <summary>
    /// LowerLimit is zero and therefore the default position.
    /// </summary>
    LowerLimit,

    UpperLimit,

    // the other names the callers give the same values
    Start = LowerLimit,
    End = UpperLimit,
    Low = LowerLimit,
    High = UpperLimit
}
