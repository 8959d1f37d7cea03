using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaVik.Controls;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.TimeDomain;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;

// The vibration graphs of the time view: one per time signal of the results, beside the PID graphs.
internal sealed partial class TimeDomainGraph
{
    /// <summary>Adds a graph for each new time signal, and keeps the size of those that stay.</summary>
    private void AddVibrationGraphs(List<string> labelsToAdd, List<string> commonLabels)
    {
        var signals = GetCurrentResults()?.TimeDomainSignals.Where(signal => signal.Data != null).ToList();

        foreach (string label in labelsToAdd)
        {
            var result = signals?.FirstOrDefault(signal => signal.Label == label);
            bool isAccelerometer = result?.Data.UnitY is { } unit && unit.IsAcceleration();
            int index = labels.IndexOf(label);
            var graph = new YAxisRangeControl(index, isAccelerometer);

            SetTimeDomainSignalViewAppearance(graph, new Pen(ColoredGraphLineStyles.GetColor(result?.ChannelIndex ?? (ScopeChannelIndex)index)));
            graph.Title.Text = label;
            graph.AddUserAdjustedHandler(basic_LinkScales_Click);
            gears.Add(graph);
        }

        foreach (var graph in gears.OfType<YAxisRangeControl>().Where(graph => commonLabels.Contains(graph.Title.Text)))
        {
            graph.MinimumSize = minimumGraphSize;
        }
    }

    /// <summary>Gives each graph its signal: the time signal of its label, or the values recorded for its PID.</summary>
    private void UpdateGraphSignals()
    {
        var signals = GetCurrentResults()?.TimeDomainSignals.Where(signal => signal.Data != null).ToList();

        foreach (var graph in gears.OfType<YAxisRangeControl>())
        {
            graph.Channel[0].Signal = signals?.FirstOrDefault(signal => signal.Label == graph.Title.Text)?.Data;
            graph.RangeX = graph.TotalRangeX; // the graphs do not scale themselves (SetTimeDomainSignalViewAppearance)
        }

        foreach (var graph in gears.OfType<ObdiiTimeDomainSubGraph>())
        {
            var recorded = GetCapturingPidListArray().FirstOrDefault(array => Equals(array.ObdiiCustom, graph.ObdiiCustomPid));
            if (recorded != null && interfaceManager != null)
            {
                graph.Channel[0].Signal = interfaceManager.SignalHistory.GetSignal(recorded.RecordedPidData, out _, 1f);
            }
        }
    }

    /// <summary>Gives every graph the width of the widest scale, and draws them again.</summary>
    private void UpdateGraphScales()
    {
        foreach (var graph in gears.OfType<SignalViewGearChange>())
        {
            graph.SetFixedWidthForAllYAxes(yAxisWidth);
            graph.Refresh();
        }
    }
}
