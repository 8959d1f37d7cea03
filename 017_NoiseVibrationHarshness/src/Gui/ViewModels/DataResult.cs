/*
 * Callback signature pairing an all-channel vibration results set with its input request.
 */
namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;

    public delegate void DataResult(AnalyserUnit.VibrationAnalyserAllChannelResults resultsSet, InputData.Request request);
