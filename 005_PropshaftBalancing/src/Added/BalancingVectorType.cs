namespace PropshaftBalancing;

/// <summary>
/// The kinds of vector an analyser shows on the polar graph, each under its own key of
/// <see cref="Analyser.Common.IBalanceAnalyser.CurrentPhasePoints"/>.
/// </summary>
public enum BalancingVectorType
{
    /// <summary>The vector measured from the latest capture.</summary>
    Realtime,
    OriginalImbalance,
    IdealCalibrationWeight,
    FinalImbalance,
    FreeRun,
    TrialVector,
    TrialVectorPlusBaseline,

    /// <summary>The latest capture of the strobe analyser.</summary>
    Vibration,

    /// <summary>The latest capture of the dual-plane analyser.</summary>
    Measurement,
    Uncorrected,
    Left,
    Actual,
    Test,
    RemainingImbalance,
    Initial,
    Trial,
    TrialResult,
    Correction,
    Final,
    Verification,
    CorrectionWeight,
    FixedAngleImbalance
}
