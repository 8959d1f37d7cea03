/*
 * Shows vibration time-domain signals and captured OBD PID traces as a vertical stack of
 * single-channel graphs, and keeps their Y scales, titles and XML-stored settings in step.
 * DisplayResults is the main path: it compares incoming signal labels and visible PIDs with those
 * already shown, removes and adds graph controls, orders them into table rows, sizes them, loads
 * PID history signals, and then applies default, fitted and saved scales. The gears, labels and
 * pids lists are shared state, and row count and row height are both derived from labels.Count +
 * pids.Count. The link-scales and scale-to-fit flags live on Context, so they read as false and
 * cannot be set while Context is null. Settings read with skipLocalChecking set are kept as raw
 * XML and replayed at the end of the next DisplayResults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using MelnoZa.Common;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.TimeDomain;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Ranges;
using BrivaVik.Controls;
using BrivaVik.Units;

internal sealed partial class TimeDomainGraph : ResultsControlBase, ITimeDomainGraph
{
    /// <summary>
    /// Element names of the settings XML; the writer and reader below use the same text as string
    /// literals, so any rename must be made in both places.
    /// </summary>
    public const string GraphScalesElement = "GraphScales";

    public const string HighElement = "High";

    public const string LowElement = "Low";

    public const string IndexElement = "Index";

    public const string GraphScaleElement = "GraphScale";

    public const string LinkScalesElement = "LinkScales";

    public const string ScaleToFitElement = "ScaleToFit";

    public const string ShowPidConfigElement = "ShowPidConfig";

    public const string TimeDomainViewElement = "TimeDomainView";

    /// <summary>
    /// Preset Y ranges per unit family, filled by the static constructor; IdealRangeYForGraph hands
    /// out new RangeD instances built from them rather than these objects.
    /// </summary>
    private static readonly RangeD gForceSymmetricRange;

    private static readonly RangeD gForceZeroBasedRange;

    private static readonly RangeD accelerationSymmetricRange;

    private static readonly RangeD accelerationZeroBasedRange;

    private static readonly RangeD pressureSymmetricRange;

    private static readonly RangeD pressureZeroBasedRange;

    private InterfaceManager interfaceManager;

    private VibrationSettings vibrationSettings;

    /// <summary>
    /// Every graph control currently shown, vibration and PID alike; after ArrangeGraphsInTable its
    /// order matches the table rows, and a graph's position here is the Index written to the saved
    /// GraphScale XML.
    /// </summary>
    private List<IYAxisScale> gears;

    /// <summary>
    /// Labels of the vibration signals currently shown; RemoveTimeDomainGraphsNotInNewResults
    /// matches these against graph title text to find the graphs to drop.
    /// </summary>
    private List<string> labels;

    /// <summary>
    /// Raw TimeDomainView XML held back by ReadSettingsXml until graphs exist; ApplyPendingSettings
    /// consumes it and sets it back to null.
    /// </summary>
    private string pendingSettingsXml;

    /// <summary>
    /// Records whether the held XML came from a VelbebexLog source, so that the graph scales in it
    /// are restored on replay.
    /// </summary>
    private bool pendingSettingsFromVelbebexLog;

    private bool showPidConfig;

    private IContainer components;

    private TableLayoutPanel tableLayout;

    private Panel gtvPanel;

    /// <summary>
    /// Minimum size of one graph row; the table's minimum height is this height times the row
    /// count, e.g. 5 rows give 477 x 85.
    /// </summary>
    private readonly Size minimumGraphSize = new Size(477, 17);

    /// <summary>
    /// Shared fixed width of the Y axes so all rows line up; it starts at 252, only grows as PIDs
    /// are added, and ClearGraphs resets it.
    /// </summary>
    private int yAxisWidth = 252;

    /// <summary>
    /// PIDs whose graphs are currently shown, compared against the visible capturing PIDs on every
    /// DisplayResults.
    /// </summary>
    private List<ObdiiCustom> pids = new List<ObdiiCustom>();

    private RangeD zAxisRange = new RangeD(0.0, 7.0);

    public TimeDomainGraph()
    {
        // Runs first so tableLayout and gtvPanel exist before any other member touches them.
        InitializeComponent();
        labels = new List<string>();
        gears = new List<IYAxisScale>();
    }

    static TimeDomainGraph()
    {
        gForceSymmetricRange = new RangeD(-10.0, 10.0);
        gForceZeroBasedRange = new RangeD(0.0, 10.0);
        accelerationSymmetricRange = new RangeD(-100.0, 100.0);
        accelerationZeroBasedRange = new RangeD(0.0, 100.0);
        pressureSymmetricRange = new RangeD(-1.0, 1.0);
        pressureZeroBasedRange = new RangeD(0.0, 1.0);
    }

    /// <summary>
    /// Counts both vibration graphs and PID graphs.
    /// </summary>
    public int GetGraphCount()
    {
        return gears.Count;
    }

    public override string ReportTitle => "System.Blank";

    public override string SectionName => "System.Blank";

    public bool IsShowPidConfig()
    {
        return showPidConfig;
    }

    public void SetShowPidConfig(bool value)
    {
        // Titles are rebuilt only when the flag actually changes.
        if (showPidConfig != value)
        {
            showPidConfig = value;
            UpdateAllPidNamesAsTimeDomainGraphTitle();
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD ZAxisRange
    {
        get => zAxisRange;
        set => zAxisRange = value;
    }

    /// <summary>
    /// Both scale flags are held by Context; with no Context the getter reports false and the
    /// setter does nothing.
    /// </summary>
    public bool IsLinkScales()
    {
        var context = Context;
        return context != null && context.IsLinkScalesChecked();
    }

    public void SetLinkScales(bool value)
    {
        var context = Context;
        if (context == null) return;
        context.SetLinkScales(value);
    }

    public bool IsScaleToFit()
    {
        var context = Context;
        return context != null && context.IsScaleToFitChecked();
    }

    public void SetScaleToFit(bool value)
    {
        var context = Context;
        if (context == null) return;
        context.SetScaleToFit(value);
    }

    /// <summary>
    /// Projects the PIDs to a list while holding the capture-list lock, so the caller gets a
    /// snapshot it can enumerate after the lock is released; with no interface manager the result
    /// is empty.
    /// </summary>
    public IEnumerable<ObdiiCustom> GetCapturingPids()
    {
        if (interfaceManager == null)
        {
            return Array.Empty<ObdiiCustom>();
        }

        lock (interfaceManager.SignalHistory.CapturingPidListLockObject)
        {
            return interfaceManager.SignalHistory.CapturingPidList.Select(pidArray => pidArray.ObdiiCustom).ToList();
        }
    }

    /// <summary>
    /// Takes no lock itself; both callers already hold CapturingPidListLockObject while enumerating
    /// the result.
    /// </summary>
    private IEnumerable<ObdiiCustomPidArray> GetCapturingPidListArray()
    {
        return interfaceManager?.SignalHistory.CapturingPidList ?? new List<ObdiiCustomPidArray>();
    }

    /// <summary>
    /// Used here only to reset a graph's Y axis to its preset range; no editor view is ever
    /// created, so the result is always null.
    /// </summary>
    public override ChannelEditorView CreateEditor(Control control)
    {
        if (control is IYAxisScale graph)
        {
            ResizeAxes(graph);
        }
        return null;
    }

    /// <summary>
    /// Used here only to fit a graph's Y range to its data; no summary view is created and the
    /// result is always null.
    /// </summary>
    public override ChannelSummaryView CreateSummary(Control control)
    {
        if (control is YAxisRangeControl rangeControl)
        {
            FitGraphRange(rangeControl);
        }
        else if (control is ObdiiTimeDomainSubGraph subGraph)
        {
            FitGraphRange(subGraph);
        }
        return null;
    }

    /// <summary>
    /// Prints as many graphs as fit at 117 px each, in gears order, sharing the box height equally;
    /// e.g. a 600 px box fits 5, so with 8 graphs the first 5 are drawn 120 px tall each. Boxes
    /// under 117 px print nothing, and Cast requires every graph to implement IPrintable.
    /// </summary>
    public override void Print(Graphics g, Rectangle boundingBox)
    {
        if (gears.Count == 0)
        {
            return;
        }

        var list = new List<IPrintable>();
        int y = boundingBox.Y;
        int graphCount = CalculatedValueForScalingFactor(boundingBox.Height);
        if (graphCount == 0)
        {
            return;
        }

        if (gears.Count > graphCount)
        {
            list.AddRange(gears.Take(graphCount).Cast<IPrintable>());
        }
        else
        {
            list.AddRange(gears.Cast<IPrintable>());
        }

        // Integer division, so any leftover pixels stay blank at the bottom of the box.
        var height = boundingBox.Height / list.Count;

        var enumerator = list.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                var printable = enumerator.Current;

                var point = new Point(boundingBox.X, y);
                var bounds = new Rectangle(point, new Size(boundingBox.Width, height));

                printable.Print(g, bounds);
                y += height;
            }
        }
        finally
        {
            enumerator.Dispose();
        }
    }

    public void ClearGraphs()
    {
        // Empties the table first so no disposed graph is still parented to it.
        tableLayout.Controls.Clear();
        tableLayout.RowStyles.Clear();
        tableLayout.RowCount = 0;

        foreach (var current in gears)
        {
            // Detaches the scale-adjust handler before Dispose so a disposed graph no longer calls
            // back into this control.
            if (current is YAxisRangeControl rangeControl)
            {
                rangeControl.RemoveUserAdjustedHandler(basic_LinkScales_Click);
            }
            else if (current is ObdiiTimeDomainSubGraph obdiiTimeDomainSubGraph)
            {
                obdiiTimeDomainSubGraph.UserAdjustedYScale -= basic_LinkScales_Click;
            }

            if (current is SignalView signalView)
            {
                // Graphs share this control's own ContextMenuStrip (see
                // SetTimeDomainSignalViewAppearance), so the link is dropped before each graph is
                // disposed.
                signalView.ContextMenuStrip = null;
            }
            current.Dispose();
        }

        yAxisWidth = 252;
        gears.Clear();
        pids.Clear();
        labels.Clear();
    }

    public void SetInterfaceManager(InterfaceManager interfaceManager)
    {
        this.interfaceManager = interfaceManager;
    }

    public void SetVibrationSettings(VibrationSettings vibrationSettings)
    {
        this.vibrationSettings = vibrationSettings;
    }

    /// <summary>
    /// ShowPidConfig is written for every destination; the scale flags and per-graph ranges only
    /// for a VelbebexLog destination, and ReadSettingsXml mirrors this by reading them only from a
    /// VelbebexLog source.
    /// </summary>
    public void WriteSettingsXml(XmlWriter xmlWriter, FileSavingDestination fileSavingDestination)
    {
        xmlWriter.WriteStartElement("TimeDomainView");
        xmlWriter.WriteElementString("ShowPidConfig", IsShowPidConfig() ? "true" : "false");
        if (fileSavingDestination == FileSavingDestination.VelbebexLog)
        {
            xmlWriter.WriteElementString("ScaleToFit", IsScaleToFit() ? "true" : "false");
            xmlWriter.WriteElementString("LinkScales", IsLinkScales() ? "true" : "false");
            WriteCurrentGraphScales(xmlWriter);
        }
        xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// With skipLocalChecking set, the node is stored as text and returned; ApplyPendingSettings
    /// later calls back in with false, so the stored XML is applied exactly once. Flags count as on
    /// only for the exact trimmed text true, so True or 1 turn them off.
    /// </summary>
    public void ReadSettingsXml(XmlNode xmlNode, LoadedXmlFileSource loadedXmlFileSource, bool skipLocalChecking)
    {
        if (xmlNode == null)
        {
            return;
        }
        if (skipLocalChecking)
        {
            pendingSettingsXml = xmlNode.OuterXml;
            pendingSettingsFromVelbebexLog = loadedXmlFileSource == LoadedXmlFileSource.VelbebexLog;
            return;
        }
        var xmlNode2 = xmlNode.SelectSingleNode("ShowPidConfig");
        if (xmlNode2 != null)
        {
            SetShowPidConfig(xmlNode2.InnerText.Trim() == "true");
        }
        if (loadedXmlFileSource == LoadedXmlFileSource.VelbebexLog)
        {
            var xmlNode3 = xmlNode.SelectSingleNode("ScaleToFit");
            if (xmlNode3 != null)
            {
                SetScaleToFit(xmlNode3.InnerText.Trim() == "true");
            }
            var xmlNode4 = xmlNode.SelectSingleNode("LinkScales");
            if (xmlNode4 != null)
            {
                SetLinkScales(xmlNode4.InnerText.Trim() == "true");
            }
            var xmlNode5 = xmlNode.SelectSingleNode("GraphScales");
            if (xmlNode5 != null)
            {
                ReadChannelNodes(xmlNode5);
            }
        }
    }

    public void ReadChannelNodes(XmlNode xmlNode)
    {
        // Each GraphScale child is applied on its own; a malformed one is skipped without
        // affecting the rest.
        var xmlNodeList = xmlNode.SelectNodes("GraphScale");
        if (xmlNodeList != null)
        {
            foreach (var obj in xmlNodeList)
            {
                ReadChannelRange((XmlNode)obj);
            }
        }
    }

    /// <summary>
    /// Index, Low and High must all be present and parse with the invariant culture, or the entry
    /// is ignored; e.g. Index 2, Low -5, High 5 sets the third graph to -5..5. An index at or past
    /// gears.Count is ignored, which happens when the saved file had more graphs than are now
    /// shown.
    /// </summary>
    public void ReadChannelRange(XmlNode xmlNode)
    {
        var indexNode = xmlNode.SelectSingleNode("Index");
        int index;
        if (indexNode == null || !int.TryParse(indexNode.InnerText.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out index))
        {
            return;
        }
        var lowNode = xmlNode.SelectSingleNode("Low");
        double low;
        if (lowNode == null || !double.TryParse(lowNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out low))
        {
            return;
        }
        var highNode = xmlNode.SelectSingleNode("High");
        double high;
        if (highNode == null || !double.TryParse(highNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out high))
        {
            return;
        }
        if (index < gears.Count)
        {
            var yrange = new RangeD(low, high);
            gears[index].SetFirstChannelRange(yrange);
        }
    }

    protected override void DisplayResults(VibrationAnalyserAllChannelResults vibResults)
    {
        // Missing results or missing time-domain signals remove every graph.
        if (vibResults is null || vibResults.TimeDomainSignals is null)
        {
            ClearGraphs();
            return;
        }

        var labelsToRemove = new List<string>();
        var commonLabels = new List<string>();
        var labelsToAdd = new List<string>();
        var pidsToRemove = new List<ObdiiCustom>();
        var commonPids = new List<ObdiiCustom>();
        var pidsToAdd = new List<ObdiiCustom>();

        // Signals without data get no graph and take no part in the label comparison.
        var newLabels = vibResults.TimeDomainSignals
            .Where(signal => signal.Data != null)
            .Select(signal => signal.Label)
            .ToList();
        // SequenceEqual is order-sensitive: old [A,B] and new [B,C] give common [B], add [C] and
        // remove [A]; the same labels in a new order give empty lists but still replace labels.
        if (!labels.SequenceEqual(newLabels))
        {
            commonLabels.AddRange(labels.Intersect(newLabels));
            labelsToAdd.AddRange(newLabels.Where(label => !labels.Contains(label)));
            labelsToRemove.AddRange(labels.Where(label => !newLabels.Contains(label)));
            labels = newLabels;
        }

        List<ObdiiCustom> newPids;
        // PID graphs are shown only while at least one vibration signal has data; otherwise every
        // PID graph is dropped.
        if (interfaceManager == null || newLabels.Count == 0)
        {
            newPids = new List<ObdiiCustom>();
        }
        else
        {
            lock (interfaceManager.SignalHistory.CapturingPidListLockObject)
            {
                newPids = (from pidArray in GetCapturingPidListArray()
                           select pidArray.ObdiiCustom into pid
                           where pid.VisibleInTimeDomainGraph
                           select pid).ToList();
            }
        }
        if (!pids.SequenceEqual(newPids))
        {
            // A PID's graph is dropped when the PID is no longer capturing or is no longer marked
            // visible.
            pidsToRemove = pids.Where(pid => !newPids.Contains(pid) || !pid.VisibleInTimeDomainGraph).ToList();
            commonPids = pids.Intersect(newPids).ToList();
            pidsToAdd = newPids.Where(pid => !pids.Contains(pid)).ToList();
            pids = newPids;
        }
        // The table is emptied only when a graph goes away; ArrangeGraphsInTable then refills it
        // from gears.
        if (labelsToRemove.Count > 0 || pidsToRemove.Count > 0)
        {
            tableLayout.Controls.Clear();
            tableLayout.RowStyles.Clear();
            tableLayout.RowCount = 0;
        }
        RemoveTimeDomainGraphsNotInNewResults(labelsToRemove);
        RemoveHiddenPidGraphs(pidsToRemove);
        // Uses the new label and PID counts, so it must come after both lists are replaced.
        tableLayout.MinimumSize = new Size(minimumGraphSize.Width, minimumGraphSize.Height * (labels.Count + pids.Count));
        // The 1x1 bitmap exists only to get a Graphics object for MeasureString.
        using (var image = new Bitmap(1, 1))
        {
            using (var graphics = Graphics.FromImage(image))
            {
                foreach (var pid in pidsToAdd)
                {
                    // Widens the shared axis to 1.55 times the measured text of a new PID's
                    // maximum value; e.g. 100 px of text gives 155, which leaves the default 252
                    // unchanged.
                    yAxisWidth = Math.Max(yAxisWidth, (int)(graphics.MeasureString(pid.Units.ToString(pid.GetMaxValue()), SystemFonts.DefaultFont).Width * 1.55));
                }
                // Order matters: graphs are created, then placed in rows by Index, then sized, and
                // only then given signals and ranges.
                AddVibrationGraphs(labelsToAdd, commonLabels);
                AddTimeDomainGraphs(pidsToAdd, commonPids);
                ArrangeGraphsInTable();
                SetPositionAndSizeOfAllGraphs();
                UpdateGraphSignals();

                // The first signal with data supplies the X range that PID graphs use when there
                // is no time selection.
                var resultsForTheCurrentDisplayGroup = GetCurrentResults();
                var result = resultsForTheCurrentDisplayGroup?.TimeDomainSignals
                    .WhereNotNull()
                    .FirstOrDefault(x => x.Data != null);

                if (result != null && result.Data != null)
                {
                    AdjustTimeDomainGraphsDomainRange(result.Data.RangeX);
                }

                // Presets go first, so scale-to-fit can override them, and pending saved settings
                // are applied last so saved scales win over both.
                ApplyDefaultRangesToGraphs();

                if (IsScaleToFit())
                {
                    ResizeAllTimeDomainGraphsBasedOnLink(vibResults);
                }

                UpdateGraphScales();
                ApplyPendingSettings();
            }
        }
    }

    protected override void OnResize(EventArgs e)
    {
        // Runs before the base handler so the graphs have their new sizes before layout continues.
        SetPositionAndSizeOfAllGraphs();
        base.OnResize(e);
    }

    /// <summary>
    /// Returns null for an empty sequence; otherwise the lowest Start and the highest End, e.g.
    /// [0,3] and [-1,2] give [-1,3].
    /// </summary>
    private static RangeD GetYRange(IEnumerable<NumericRange<double>> source)
    {
        if (!source.Any()) return null;
        var min = double.MaxValue;
        var max = double.MinValue;
        foreach (var num in source)
        {
            min = Math.Min(num.Start, min);
            max = Math.Max(num.End, max);
        }
        return new RangeD(min, max);
    }

    /// <summary>
    /// Combines the DataRange of every non-null FFT result for the current display mode.
    /// </summary>
    private static RangeD GetSymmetricalYRange(VibrationAnalyserAllChannelResults vibResults)
    {
        return GetYRange(from vr in vibResults.FftResultsForCurrentDisplayMode.WhereNotNull()
                         select vr.DataRange);
    }

    /// <summary>
    /// A zero-based result keeps only the top, e.g. [-4,4] becomes [0,4]; otherwise a new range
    /// with the same bounds is made.
    /// </summary>
    private static RangeD GetScaledRange(RangeD range, bool zeroBased = true)
    {
        return (zeroBased
            ? new RangeD(0.0, range.High)
            : new RangeD(range));
    }

    /// <summary>
    /// Scans every sample of each graph's signal after ConvertY, then mirrors the extremes about
    /// zero, e.g. values from -2 to 3 give [-3,3]; returns null when no graph has a signal with at
    /// least one sample.
    /// </summary>
    private static RangeD GetSymmetricalEngineeringUnitRange(IEnumerable<YAxisRangeControl> graphs)
    {
        double low = double.MaxValue;
        double high = double.MinValue;
        var hasData = false;
        foreach (var graph in graphs)
        {
            var signal = GetSignalS(graph);
            if (signal is null) continue;

            for (int c = 0, length = signal.Data.Length; c < length; c++)
            {
                double value = signal.ConvertY(signal.Data[c]);

                low = Math.Min(low, value);
                high = Math.Max(high, value);
                hasData = true;
            }
        }

        var range = new RangeD(low, high);
        range = GetSymmetricalRange(range);
        return hasData ? range : null;
    }

    /// <summary>
    /// Uses the larger absolute bound on both sides: [-2,5] gives [-5,5] and [-7,3] gives [-7,7].
    /// </summary>
    private static RangeD GetSymmetricalRange(RangeD range)
    {
        var high = Math.Abs(range.High);
        var low = Math.Abs(range.Low);
        if (high >= low)
        {
            return new RangeD(-high, high);
        }
        return new RangeD(-low, low);
    }

    /// <summary>
    /// Union of the graphs' current Y ranges; with no graphs it would return MaxValue..MinValue,
    /// which is why SetSymmetricalRange checks Any first.
    /// </summary>
    private static RangeD GetEngineeringUnitRange(IEnumerable<YAxisRangeControl> graphs)
    {
        double low = double.MaxValue;
        double high = double.MinValue;

        foreach (var graph in graphs)
        {
            var rangeY = graph.Channel[0].RangeY;
            low = Math.Min(rangeY.Low, low);
            high = Math.Max(rangeY.High, high);
        }

        return new RangeD(low, high);
    }

    /// <summary>
    /// When ignoreUnit is set the answer is false whatever the unit.
    /// </summary>
    private static bool IsGForceUnitType(bool ignoreUnit, AccelerationUnitType unitType)
    {
        if (!ignoreUnit)
        {
            return unitType == AccelerationUnitType.G;
        }
        return false;
    }

    /// <summary>
    /// Invariant culture keeps the written numbers readable by ReadChannelRange on any locale.
    /// </summary>
    private static void WriteGraphScaleXmlTag(XmlWriter xmlWriter, RangeD range, int index)
    {
        xmlWriter.WriteStartElement("GraphScale");
        xmlWriter.WriteElementString("High", range.High.ToString(CultureInfo.InvariantCulture));
        xmlWriter.WriteElementString("Low", range.Low.ToString(CultureInfo.InvariantCulture));
        xmlWriter.WriteElementString("Index", index.ToString(CultureInfo.InvariantCulture));
        xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Starts from the union of the current Y ranges and widens it with samples whose X lies inside
    /// range; ConvertX turns X values into sample indices, clamped to the data. E.g. current [-2,2]
    /// with in-window samples reaching 5 gives [-5,5], and bipolar graphs get [0,5].
    /// </summary>
    private static void SetSymmetricalRange(IEnumerable<YAxisRangeControl> graphs, RangeD range)
    {
        if (!graphs.Any()) return;

        var currentRange = GetEngineeringUnitRange(graphs);
        var low = currentRange.Low;
        var high = currentRange.High;

        foreach (var graph in graphs)
        {
            var signal = GetSignalS(graph);
            if (signal is null) continue;

            var start = Math.Max(signal.RangeX.Low, range.Low);
            var end = Math.Min(signal.RangeX.High, range.High);
            // Skips a signal whose X span does not overlap the window at all.
            if (end - start <= 0.0) continue;

            int first = signal.ConvertX(start);
            int last = signal.ConvertX(end);
            first = Math.Max(first, 0);
            last = Math.Min(signal.Data.Length, last);
            if (last - first <= 0) continue;

            for (var i = first; i < last; i++)
            {
                var value = signal.ConvertY(signal.Data[i]);
                low = Math.Min(low, value);
                high = Math.Max(high, value);
            }
        }

        var symmetricalRange = GetSymmetricalRange(new RangeD(low, high));

        foreach (var graph in graphs)
        {
            graph.Channel[0].RangeY = GetScaledRange(symmetricalRange, graph.IsBipolar());
        }
    }

    /// <summary>
    /// Null unless the graph has a first-channel signal that is a SignalS.
    /// </summary>
    private static SignalS GetSignalS(YAxisRangeControl timeDomainGraph)
    {
        SignalS signalS = null;
        if (HasSignal(timeDomainGraph))
        {
            signalS = timeDomainGraph.Channel[0].Signal as SignalS;
        }

        return signalS;
    }

    /// <summary>
    /// Fits over all samples instead of a window; graphs without a signal keep their range.
    /// </summary>
    private static void SetSymmetricalRange(IEnumerable<YAxisRangeControl> graphs)
    {
        var val = GetSymmetricalEngineeringUnitRange(graphs);
        if (val is null) return;
        foreach (var graph in graphs)
        {
            if (!HasSignal(graph)) continue;

            graph.Channel[0].RangeY = GetScaledRange(val, graph.IsBipolar());
        }
    }

    /// <summary>
    /// The three checks below sort graphs by the runtime type of the signal's Y unit; a graph
    /// without a signal matches none of them.
    /// </summary>
    private static bool IsAccelerationGraph(YAxisRangeControl timeDomainGraph)
    {
        return HasSignal(timeDomainGraph) &&
               timeDomainGraph.Channel[0].Signal?.UnitY is GForceBase;
    }

    private static bool IsSignalAgated(YAxisRangeControl timeDomainGraph)
    {
        return HasSignal(timeDomainGraph) &&
               timeDomainGraph.Channel[0].Signal?.UnitY is SiAccelerationBase;
    }

    private static bool IsPressureGraph(YAxisRangeControl timeDomainGraph)
    {
        return HasSignal(timeDomainGraph) && timeDomainGraph.Channel[0].Signal?.UnitY is PressureBase;
    }

    /// <summary>
    /// Only SignalViewGearChange graphs with a first channel holding a signal count; every other
    /// graph is treated as having no signal.
    /// </summary>
    private static bool HasSignal(IYAxisScale graph)
    {
        return graph is SignalViewGearChange signalView && signalView.Channel.Count > 0 && signalView.Channel[0].Signal != null;
    }

    /// <summary>
    /// Picks the preset for the unit family: when IsBipolar is false the symmetric preset,
    /// otherwise the zero-based one; e.g. a G graph that is not bipolar gets [-10,10]. Other units
    /// give null.
    /// </summary>
    private static RangeD IdealRangeYForGraph(YAxisRangeControl timeDomainGraph)
    {
        if (IsAccelerationGraph(timeDomainGraph))
        {
            if (!timeDomainGraph.IsBipolar())
            {
                return new RangeD(gForceSymmetricRange);
            }

            return new RangeD(gForceZeroBasedRange);
        }

        if (IsSignalAgated(timeDomainGraph))
        {
            if (!timeDomainGraph.IsBipolar())
            {
                return new RangeD(accelerationSymmetricRange);
            }

            return new RangeD(accelerationZeroBasedRange);
        }

        if (IsPressureGraph(timeDomainGraph))
        {
            if (!timeDomainGraph.IsBipolar())
            {
                return new RangeD(pressureSymmetricRange);
            }

            return new RangeD(pressureZeroBasedRange);
        }

        return null;
    }

    private static void SwapGraphScaleIfPossible(YAxisRangeControl timeDomainGraph)
    {
        var channel = timeDomainGraph.Channel[0];
        // Falls back to the channel's own range, so graphs of other units keep their current
        // scale.
        var range = IdealRangeYForGraph(timeDomainGraph)
                    ?? timeDomainGraph.Channel[0].RangeY;

        channel.RangeY = range;
    }

    private static int CalculatedValueForScalingFactor(int height)
    {
        // 117 px per printed graph.
        return height / 117;
    }

    /// <summary>
    /// NaN and exact zero are not plottable, so a trace of only zeros counts as having nothing to
    /// show.
    /// </summary>
    private static bool IsPlottablePoint(PointD point)
    {
        return !double.IsNaN(point.Y) && point.Y != 0.0;
    }

    /// <summary>
    /// Range-control graphs are reset to their presets, along with every other graph of the same
    /// unit type when scales are linked; PID graphs go back to MaximumRange, but only when the
    /// trace has a plottable point.
    /// </summary>
    private void ResizeAxes(IYAxisScale graph)
    {
        if (graph is YAxisRangeControl rangeControl)
        {
            SwapGraphScaleIfPossible(rangeControl);
            if (IsLinkScales())
            {
                foreach (var control in GetTimeDomainGraphsOfSameScaleType(rangeControl))
                {
                    SwapGraphScaleIfPossible(control);
                }
            }
        }
        else if (graph is ObdiiTimeDomainSubGraph obdiiTimeDomainSubGraph)
        {
            if (obdiiTimeDomainSubGraph.Channel[0].Signal is XYSignalD xysignalD && xysignalD.Data.Any(IsPlottablePoint))
            {
                obdiiTimeDomainSubGraph.Channel[0].RangeY = obdiiTimeDomainSubGraph.MaximumRange;
            }
        }
    }

    private void ApplyDefaultRangesToGraphs()
    {
        // Graphs that are not YAxisRangeControl, such as PID graphs, are skipped.
        foreach (var rangeControl in gears.Select(graph => graph as YAxisRangeControl))
        {
            if (rangeControl == null) continue;

            rangeControl.ApplyDefaultRanges();
        }
    }

    /// <summary>
    /// A range-control graph is fitted together with its same-unit graphs when scales are linked,
    /// otherwise alone.
    /// </summary>
    private void FitGraphRange(IYAxisScale graph)
    {
        if (graph is YAxisRangeControl rangeControl)
        {
            IEnumerable<YAxisRangeControl> group;
            if (IsLinkScales())
            {
                var sameScaleGraphs = GetTimeDomainGraphsOfSameScaleType(rangeControl);
                sameScaleGraphs.Add(rangeControl);
                group = sameScaleGraphs;
            }
            else
            {
                group = new SingleItemCollection<YAxisRangeControl>(rangeControl);
            }
            SetSymmetricalRange(group);
            return;
        }

        // PID graphs are fitted only when the trace has a plottable point; NaN samples are skipped
        // but zeros still count, e.g. Y values NaN, 0, 4 give [0,4].
        if (graph is not ObdiiTimeDomainSubGraph obd || obd.Channel.Count <= 0) return;
        if (obd.Channel[0].Signal is not XYSignalD xysignalD) return;
        if (xysignalD.Data is null) return;
        if (!xysignalD.Data.Any(IsPlottablePoint)) return;

        var low = double.MaxValue;
        var high = double.MinValue;
        var length = xysignalD.Data.Length;
        for (var i = 0; i < length; i++)
        {
            var num = xysignalD.Data[i].Y;
            if (double.IsNaN(num)) continue;
            low = Math.Min(low, num);
            high = Math.Max(high, num);
        }
        obd.Channel[0].RangeY = new RangeD(low, high);
    }

    /// <summary>
    /// The field is cleared before parsing so a second call, or a failure inside ReadSettingsXml,
    /// cannot replay the same XML again.
    /// </summary>
    private void ApplyPendingSettings()
    {
        if (pendingSettingsXml == null) return;

        var xml = pendingSettingsXml;
        pendingSettingsXml = null;
        var document = new XmlDocument();
        document.LoadXml(xml);
        var node = document.SelectSingleNode(TimeDomainViewElement);
        // A source other than VelbebexLog is passed as the enum's default value.
        var source = pendingSettingsFromVelbebexLog ? LoadedXmlFileSource.VelbebexLog : default;
        ReadSettingsXml(node, source, false);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries that are still to be visited.
    /// </summary>
    private void RemoveHiddenPidGraphs(List<ObdiiCustom> pidsToRemove)
    {
        for (int i = gears.Count - 1; i >= 0; i--)
        {
            if (gears[i] is ObdiiTimeDomainSubGraph subGraph && pidsToRemove.Contains(subGraph.ObdiiCustomPid))
            {
                gears.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Sorts graphs by their Index property, gives each row an equal percentage (4 rows get 25%
    /// each) and stores the sorted order back into gears.
    /// </summary>
    private void ArrangeGraphsInTable()
    {
        tableLayout.RowCount = labels.Count + pids.Count;
        var orderedGraphs = gears.OrderBy(graph => graph.Index).ToArray();
        for (int i = 0; i < orderedGraphs.Length; i++)
        {
            tableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / tableLayout.RowCount));
            // Only SignalViewGearChange graphs are placed in the table.
            if (orderedGraphs[i] is SignalViewGearChange graphControl)
            {
                tableLayout.Controls.Add(graphControl, 0, i);
            }
        }
        gears = orderedGraphs.ToList();
    }

    /// <summary>
    /// A range is returned only when a selection exists and capture is stopped; the start is
    /// clamped to zero, so time -1.5 with duration 4 gives [0, 2.5].
    /// </summary>
    private RangeD GetTimeDomainSelectedInfo()
    {
        RangeD range = null;
        if (interfaceManager != null && interfaceManager.CurrentSelection != null && !interfaceManager.Capturing)
        {
            var start = Math.Max(0.0, interfaceManager.CurrentSelection.Time);
            var end = interfaceManager.CurrentSelection.Time + interfaceManager.CurrentSelection.Duration;
            var rangeD = new RangeD(start, end);
            range = new RangeD(rangeD.Low, rangeD.High);
        }
        return range;
    }

    /// <summary>
    /// Rebuilds each capturing PID's signal from its recorded data and attaches it to the matching
    /// graph. The signal-history lock is taken before the capture-list lock; keeping that order
    /// elsewhere avoids a deadlock.
    /// </summary>
    private void AdjustTimeDomainGraphsDomainRange(RangeD range)
    {
        var historyRange = interfaceManager?.SignalHistory.Range;
        if (interfaceManager == null || !historyRange.HasValue)
        {
            return;
        }

        var selectionRange = GetTimeDomainSelectedInfo();
        lock (interfaceManager.SignalHistory.SignalHistoryLockObject)
        {
            lock (interfaceManager.SignalHistory.CapturingPidListLockObject)
            {
                GetCapturingPidListArray().ForEach(obdiiCustomPidArray =>
                {
                    var signal = interfaceManager.SignalHistory.GetSignal(obdiiCustomPidArray.RecordedPidData, out var recordedPidData, 1f);
                    signal.Length = obdiiCustomPidArray.RecordedPidData.Count;
                    // GetSignal hands back replacement recorded data through its out parameter,
                    // which becomes the PID's stored data.
                    obdiiCustomPidArray.RecordedPidData = recordedPidData;

                    signal.UnitY = obdiiCustomPidArray.ObdiiCustom.Units;
                    signal.ScaleY = 1.0;
                    // SingleOrDefault throws if two graphs share the same PID; a PID with no graph
                    // is skipped, since return only leaves this lambda.
                    var obdiiTimeDomainSubGraph = gears.Select(g => g as ObdiiTimeDomainSubGraph).WhereNotNull().SingleOrDefault(pair => pair.ObdiiCustomPid.Equals(obdiiCustomPidArray.ObdiiCustom));
                    if (obdiiTimeDomainSubGraph == null) return;
                    obdiiTimeDomainSubGraph.Channel[0].Signal = signal;

                    // A time selection takes priority over the X range of the current results.
                    obdiiTimeDomainSubGraph.RangeX = selectionRange ?? range;
                });
            }
        }
    }

    /// <summary>
    /// The combined DataRange of the FFT results is used as the window that each signal's RangeX is
    /// compared against; linked scales fit per unit group, unlinked ones per graph, and PID graphs
    /// are fitted afterwards in both cases.
    /// </summary>
    private void ResizeAllTimeDomainGraphsBasedOnLink(VibrationAnalyserAllChannelResults vibResults)
    {
        var symmetricalYRange = GetSymmetricalYRange(vibResults);

        if (symmetricalYRange is not null)
        {
            if (IsLinkScales())
            {
                ResizeTimeDomainGraphsByFirstRangeTypeUsingLinkedRanges(symmetricalYRange);
            }
            else
            {
                ResizeTimeDomainGraphsByEachRangeTypeUsingLinkedRanges(symmetricalYRange);
            }

            ResizeAllTimeDomainGraphsUsingTimeDomainSelectionInfo(symmetricalYRange);
        }
    }

    /// <summary>
    /// Lazily filtered, so the query is evaluated again on each enumeration; graphs without a
    /// signal are never returned.
    /// </summary>
    private IEnumerable<TGraph> GetTimeDomainGraphsOfSameType<TGraph>() where TGraph : IYAxisScale
    {
        return gears
            .Where(graph => graph is TGraph)
            .Where(HasSignal)
            .Cast<TGraph>();
    }

    /// <summary>
    /// Widens each PID graph's current Y range with the samples inside the window, each Y
    /// multiplied by 32768 first (0.25 becomes 8192); graphs with no overlap keep their range.
    /// </summary>
    private void ResizeAllTimeDomainGraphsUsingTimeDomainSelectionInfo(RangeD range)
    {
        var subGraphs = GetTimeDomainGraphsOfSameType<ObdiiTimeDomainSubGraph>();

        if (!subGraphs.Any()) return;

        foreach (var current in subGraphs)
        {
            var min = current.Channel[0].RangeY.Low;
            var max = current.Channel[0].RangeY.High;
            var signal = current.Channel[0].Signal as XYSignalD;
            if (signal == null) continue;

            var start = Math.Max(signal.RangeX.Low, range.Low);
            var end = Math.Min(signal.RangeX.High, range.High);
            if (end - start <= 0.0) continue;

            var first = signal.ConvertX(start);
            var last = signal.ConvertX(end);
            first = Math.Max(first, 0);
            last = Math.Min(signal.Data.Length, last);
            if (last - first <= 0) continue;

            for (var j = first; j < last; j++)
            {
                var scaledValue = signal.Data[j].Y * 32768.0;
                min = Math.Min(min, scaledValue);
                max = Math.Max(max, scaledValue);
            }

            current.SetFirstChannelRange(new RangeD(min, max));
        }
    }

    private void ResizeTimeDomainGraphsByEachRangeTypeUsingLinkedRanges(RangeD range)
    {
        foreach (var graph in GetTimeDomainGraphsOfSameType<YAxisRangeControl>())
        {
            // Each graph is fitted on its own, so graphs of the same unit can end up with
            // different scales.
            SetSymmetricalRange(new SingleItemCollection<YAxisRangeControl>(graph), range);
        }
    }

    private void ResizeTimeDomainGraphsByFirstRangeTypeUsingLinkedRanges(RangeD range)
    {
        // Grouped by the runtime type of the Y unit, so all graphs of one unit share one fitted
        // range.
        var groups = GetTimeDomainGraphsOfSameType<YAxisRangeControl>()
            .GroupBy(graph => graph.Channel[0].Signal?.UnitY.GetType());
        foreach (var group in groups)
        {
            SetSymmetricalRange(group.WhereNotNull(), range);
        }
    }

    /// <summary>
    /// Maps an active-channel position to its channel number, then to an NVH interface box index,
    /// and returns that box's configuration; throws if settings were never set, and the list
    /// indexers throw for out-of-range positions.
    /// </summary>
    private NvhBoxConfiguration GetBoxConfigurationUsingChannel(int channelIndex)
    {
        if (vibrationSettings == null) throw new InvalidOperationException("Settings must be set before trying to resize the graph");

        var channelsConfigurationBehaviour = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour;
        var number = channelsConfigurationBehaviour.GetChannelsConfigurationThatIsActive()[channelIndex].GetNumber();

        var nvhInterfaceBoxIndex = channelsConfigurationBehaviour.GetNvhInterfaceBoxIndex(number);
        return vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[nvhInterfaceBoxIndex];
    }

    private void SetPositionAndSizeOfAllGraphs()
    {
        // Does nothing while no vibration signal is shown, which is also when no PID graphs exist.
        if (labels == null || labels.Count == 0) return;
        var size = Size;
        // Rows share the height less 27 px, e.g. 465 px with 3 rows gives 146 px per row; each
        // graph is made 27 px narrower than the control.
        var rowHeight = (size.Height - 27) / (labels.Count + pids.Count);
        var rowIndex = 0;
        var enumerator = tableLayout.Controls.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                var gearChange = (Control)enumerator.Current!;
                // Each row style is reset to an equal share; this assumes ArrangeGraphsInTable has
                // already created one style per control.
                tableLayout.RowStyles[rowIndex++] = new RowStyle(SizeType.Percent, 100f / tableLayout.RowCount);

                size = Size;
                var width = size.Width;
                gearChange.Size = new Size(width - 27, rowHeight);
            }
        }
        finally
        {
            var disposable = enumerator as IDisposable;
            disposable?.Dispose();
        }
    }

    /// <summary>
    /// New PID graphs start at their MaximumRange, share one pen and report manual Y changes to
    /// basic_LinkScales_Click; graphs for PIDs already shown only get their minimum size reapplied.
    /// </summary>
    private void AddTimeDomainGraphs(List<ObdiiCustom> pidsToAdd, List<ObdiiCustom> commonPids)
    {
        var pen = new Pen(Color.Indigo);
        {
            foreach (ObdiiCustom obdiiCustom in pidsToAdd)
            {
                var obdiiCustom2 = obdiiCustom;
                var obdiiTimeDomainSubGraph = new ObdiiTimeDomainSubGraph(obdiiCustom2);
                obdiiTimeDomainSubGraph.Channel[0].RangeY = obdiiTimeDomainSubGraph.MaximumRange;

                SetTimeDomainSignalViewAppearance(obdiiTimeDomainSubGraph, pen);
                // With ShowPidConfig on, the title adds the Pid in hexadecimal (12 shows as C) and
                // the formula after the name.
                obdiiTimeDomainSubGraph.Title.Text = (!IsShowPidConfig()
                    ? obdiiCustom2.Name
                    : $"{obdiiCustom2.Name} - {obdiiCustom2.Pid:X} - {obdiiCustom2.Formula}");
                obdiiTimeDomainSubGraph.UserAdjustedYScale += basic_LinkScales_Click;
                gears.Add(obdiiTimeDomainSubGraph);
            }

            foreach (var obdiiCustom in commonPids)
            {
                var obdiiCustom2 = obdiiCustom;
                Control sd = gears.Select(g => g as ObdiiTimeDomainSubGraph).WhereNotNull().SingleOrDefault(pair => pair.ObdiiCustomPid != null && pair.ObdiiCustomPid.Equals(obdiiCustom2));
                if (sd == null) continue;

                sd.MinimumSize = minimumGraphSize;
            }
        }
    }

    /// <summary>
    /// Sets up a graph as one overlaid channel on a single left Y axis with manual scaling and no
    /// axis labels; the fixed axis width lines it up with the other rows.
    /// </summary>
    private void SetTimeDomainSignalViewAppearance(SignalViewGearChange td, Pen pen)
    {
        td.SetFixedWidthForAllYAxes(yAxisWidth);
        td.LabelX.Visible = false;
        td.Margin = new Padding(0);
        td.Padding = new Padding(0);
        td.Anchor = AnchorStyles.Right;
        td.AxesY.Clear();
        td.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, pen.Color, ContentAlignment.MiddleLeft, true);
        td.AutoScale = false;
        td.LabelY.Visible = false;
        td.Channel[0].AxisYIndex = 0;
        td.Channel[0].AutoScaleY = false;
        td.Channel[0].Pen = pen;
        td.BorderStyle = BorderStyle.None;
        td.BackColor = Color.White;
        td.ChannelBackColor = Color.White;
        td.ChannelCount = 1;
        td.MinimumSize = minimumGraphSize;
        td.ContextMenuStrip = ContextMenuStrip;
        td.ChannelLayout = ChannelLayouts.ChannelsOverlaid;
    }

    /// <summary>
    /// Returns the other signal-bearing graphs whose Y unit has the same runtime type, excluding
    /// the graph itself; a graph with no signal gets an empty list.
    /// </summary>
    private List<YAxisRangeControl> GetTimeDomainGraphsOfSameScaleType(YAxisRangeControl graph)
    {
        if (!HasSignal(graph)) return new List<YAxisRangeControl>();

        var type = graph.Channel[0].Signal?.UnitY.GetType();

        var list = new List<YAxisRangeControl>();
        foreach (var current in GetTimeDomainGraphsOfSameType<YAxisRangeControl>())
        {
            if (current == graph) continue;
            var type2 = current.Channel[0].Signal?.UnitY.GetType();
            if (type2 != type)
            {
                continue;
            }

            list.Add(current);
        }
        return list;
    }

    /// <summary>
    /// With linked scales, a manual change copies the adjusted graph's top value to its same-unit
    /// graphs, e.g. top 6 gives [0,6] to bipolar graphs and [-6,6] to the rest. Scale-to-fit is
    /// always turned off so the next DisplayResults does not overwrite a manual scale.
    /// </summary>
    private void basic_LinkScales_Click(object sender, EventArgs e)
    {
        if (IsLinkScales() && sender is YAxisRangeControl graph)
        {
            foreach (var other in GetTimeDomainGraphsOfSameScaleType(graph))
            {
                var high = graph.Channel[0].RangeY.High;
                other.Channel[0].RangeY = other.IsBipolar()
                    ? new RangeD(0.0, high)
                    : new RangeD(-high, high);
            }
        }
        SetScaleToFit(false);
    }

    /// <summary>
    /// Vibration graphs are matched to removed labels by their title text; walks backwards so
    /// RemoveAt leaves unvisited indices in place.
    /// </summary>
    private void RemoveTimeDomainGraphsNotInNewResults(List<string> labelsToRemove)
    {
        for (var i = gears.Count - 1; i >= 0; i--)
        {
            if (!(gears[i] is SignalViewGearChange gearChange)) continue;

            if (!labelsToRemove.Contains(gearChange.Title.Text)) continue;

            if (gearChange is YAxisRangeControl rangeControl)
            {
                rangeControl.RemoveUserAdjustedHandler(basic_LinkScales_Click);
            }
            gearChange.ContextMenuStrip = null;
            gearChange.Dispose();
            gears.RemoveAt(i);
        }
    }

    /// <summary>
    /// Uses each graph's position in gears as its Index, matching how ReadChannelRange applies it;
    /// graphs with no range are left out, so indices may have gaps.
    /// </summary>
    private void WriteCurrentGraphScales(XmlWriter xmlWriter)
    {
        xmlWriter.WriteStartElement("GraphScales");
        for (int i = 0; i < gears.Count; i++)
        {
            var range = gears[i].GetFirstChannelRange();
            if (range != null)
            {
                WriteGraphScaleXmlTag(xmlWriter, range, i);
            }
        }
        xmlWriter.WriteEndElement();
    }

    private void scaling_Opening(object sender, EventArgs e)
    {
        // Wired to MouseEnter, giving this control focus whenever the pointer enters it.
        Focus();
    }

    /// <summary>
    /// Applies the same title format as AddTimeDomainGraphs to every PID graph.
    /// </summary>
    private void UpdateAllPidNamesAsTimeDomainGraphTitle()
    {
        foreach (var gearChange in gears)
        {
            if (!(gearChange is ObdiiTimeDomainSubGraph sd)) continue;

            var obdiiCustom = sd.ObdiiCustomPid;
            sd.Title.Text = (!IsShowPidConfig()
                ? obdiiCustom.Name
                : $"{obdiiCustom.Name} - {obdiiCustom.Pid:X} - {obdiiCustom.Formula}");
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Only managed components are released here; the base class handles the rest.
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The table auto-sizes to its rows inside a right-docked, auto-scrolling panel, so when the
    /// rows are taller than the visible area the panel scrolls instead of squeezing them.
    /// </summary>
    private void InitializeComponent()
    {
        tableLayout = new TableLayoutPanel();
        gtvPanel = new Panel();

        gtvPanel.SuspendLayout();
        SuspendLayout();

        //
        // tableLayout
        //
        tableLayout.AutoSize = true;
        tableLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayout.ColumnCount = 1;
        tableLayout.ColumnStyles.Add(new ColumnStyle());
        tableLayout.Location = new Point(0, 0);
        tableLayout.Margin = new Padding(0);
        tableLayout.Name = "TableLayoutPanel";
        tableLayout.Size = new Size(0, 0);
        tableLayout.TabIndex = 1;

        //
        // gtvPanel
        //
        gtvPanel.AutoScroll = true;
        gtvPanel.Controls.Add(tableLayout);
        gtvPanel.Dock = DockStyle.Right;
        gtvPanel.Location = new Point(47, 0);
        gtvPanel.Margin = new Padding(0);
        gtvPanel.Name = "gtvPanel";
        gtvPanel.Size = new Size(479, 465);
        gtvPanel.TabIndex = 2;

        //
        // TimeDomainViewControl
        //
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(gtvPanel);
        Margin = new Padding(0);
        Name = "TimeDomainViewControl";
        Size = new Size(480, 465);
        MouseEnter += scaling_Opening;
        Controls.SetChildIndex(gtvPanel, 0);
        gtvPanel.ResumeLayout(false);
        gtvPanel.PerformLayout();
        ResumeLayout(false);
    }
}
