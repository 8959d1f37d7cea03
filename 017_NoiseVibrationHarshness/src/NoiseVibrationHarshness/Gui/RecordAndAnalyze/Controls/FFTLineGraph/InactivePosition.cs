namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public enum InactivePosition
{
    LowerLimit,

    UpperLimit
}
