/*
 * Contract for one channel of a FrequencyTrackerPanel, which the channel reaches through the
 * settable Unit. It holds display, scaled, minimum and maximum ranges, and it takes analysis
 * results together with their Request. It also takes range requests, reports whether each Try
 * member succeeded through its bool, and builds editor and summary views under a WinForms parent.
 */
using BrivaVik;
using BrivaVik.Signals;

internal interface IVibrationChannel : IPrintable
{
    FrequencyTrackerPanel Unit { get; set; }

    string Label { get; }

    BrivaVik.Ranges.RangeD DisplayRange { get; set; }

    BrivaVik.Ranges.RangeD ScaledRange { get; set; }

    BrivaVik.Ranges.RangeD MinimumRange { get; set; }

    BrivaVik.Ranges.RangeD MaximumRange { get; set; }

    void Reset2();

    bool TryGetDisplayRange(out BrivaVik.Ranges.RangeD range);

    bool TryGetScaledRange(out BrivaVik.Ranges.RangeD range);

    bool TryApplyRequest(Velbebex.Numerics.NumericRange<double> range, float value, bool enabled, NoiseVibrationHarshness.VibrationAnalyser.DataRequest request);

    void ApplyResults(NoiseVibrationHarshness.AnalyserUnit.VibrationAnalyserAllChannelResults resultsSet, NoiseVibrationHarshness.Request request);

    void Initialize();

    void Refresh2();

    ChannelEditorView CreateEditor(System.Windows.Forms.Control parent);

    ChannelSummaryView CreateSummary(System.Windows.Forms.Control parent);
}
