/*
 * DataResult passes a complete results set together with the Request it belongs to.
 */
using NoiseVibrationHarshness.AnalyserUnit;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;

#region Public Delegates

public delegate void DataResult(VibrationAnalyserAllChannelResults resultsSet, Request request);

#endregion Public Delegates
