using System;
using System.Windows.Forms;
using BrivaVik.Signals;
using CylinderBalance;
using Velbebex.Automotive;
using Velbebex.Common;

/// <summary>
/// The half of <see cref="CaptureStep"/> the capture controller calls back: each captured block is analysed
/// and its figures join the results the step evaluates.
/// </summary>
internal sealed partial class CaptureStep
{
    private void HandleDataCaptureComplete(Signal[] signals)
    {
        if (!capturing || signals == null || signals.Length == 0)
        {
            return;
        }

        int cylinderCount = CylinderBalanceStep.GetCylinderCount();
        CylinderBalanceAnalyzeResult result;
        try
        {
            var analyzer = new CylinderBalanceAnalyzer(InputSignal.Battery, cylinderCount);
            result = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(SignalS.Convert(signals[0]), null, TriggerTypes.None, cylinderCount));
        }
        catch (Exception e)
        {
            Tracer.WriteExceptionAsInfo(e, true);
            result = new CylinderBalanceAnalyzeResult(e);
        }

        CylinderBalanceAnalysis.AnalysisOutput output = CylinderBalanceAnalysis.Analyze(result);
        if (result.Exception != null)
        {
            output.SetCylinderVariation(double.NaN);   // a failed analysis has no figures, not zeros the step takes for a good signal
        }
        BeginInvoke(new MethodInvoker(() =>
        {
            if (capturing)
            {
                results.Add(output);
                EvaluateResults();
            }
        }));
    }
}
