using BrivaVik.Ranges;


internal interface IRangeSelector
{
    RangeD CenterRange { get; set; }

    RangeD LowerRange { get; set; }

    RangeD UpperRange { get; set; }


    void ClearRanges();

    bool TryApplyRange(Velbebex.Numerics.NumericRange<double> range, float value, bool enabled, NoiseVibrationHarshness.VibrationAnalyser.DataRequest request);

    void RefreshRanges();
}
