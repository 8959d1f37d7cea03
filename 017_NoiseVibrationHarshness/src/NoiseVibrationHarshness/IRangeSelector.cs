/*
 * Holds horizontal, frequency and acceleration ranges. TryApplyRange takes the same arguments as
 * IVibrationChannel.TryApplyRequest and reports through its bool.
 */
using BrivaVik.Ranges;


internal interface IRangeSelector
{
    RangeD HorizontalRange { get; set; }

    RangeD FrequencyRange { get; set; }

    RangeD AccelerationRange { get; set; }


    void ClearRanges();

    bool TryApplyRange(Velbebex.Numerics.NumericRange<double> range, float value, bool enabled, NoiseVibrationHarshness.VibrationAnalyser.DataRequest request);

    void UpdateVisibleGraphs();
}
