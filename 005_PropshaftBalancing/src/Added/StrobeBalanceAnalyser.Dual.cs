using System.Collections.Generic;
using BrivaVik.Signals;
using PropshaftBalancing.Analyser.Common;
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.Strobe;

// The members the dual-plane analyser uses of its base, under the names it calls them.
public partial class StrobeBalanceAnalyser : IStrobeBalanceAnalyser
{
    private ResultsWriter? resultsWriter;

    internal ResultsWriter? GetResultsWriter() => resultsWriter;

    internal void SetResultsWriter(ResultsWriter writer) => resultsWriter = writer;

    internal StrobeWeightCalculator GetWeightCalculator() => WeightCalculator;

    /// <summary>The vectors captured so far in the running step.</summary>
    internal List<Vector> GetCapturedData() => DataHolderList;

    /// <summary>The average of the captures of the last step.</summary>
    internal Vector GetAverageVector() => BestFoundVec;

    internal void SetAverageVector(Vector value) => BestFoundVec = value;

    /// <summary>The vector of the initial run, without weights.</summary>
    internal Vector GetInitialVector() => TestVec;

    internal void SetInitialVector(Vector value) => TestVec = value;

    /// <summary>The vector of the final check, with the correction weights fitted.</summary>
    internal Vector GetFinalVector() => CalibrationVec;

    internal void SetFinalVector(Vector value) => CalibrationVec = value;

    /// <summary>The angle (radians) the trial weight was placed at.</summary>
    internal double GetTrialAngle() => BestFoundFactor;

    internal void SetTrialAngle(double value) => BestFoundFactor = value;

    /// <summary>The vector of one capture: <paramref name="vibration"/> against the strobe.</summary>
    internal Vector CalculateVector(SignalF vibration, SignalF strobe) => PeekAtData(vibration, strobe);
}
