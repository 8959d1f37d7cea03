/*
 * Shows vibration spectra in a graph control that can be printed and whose view ranges can be set.
 * TryApplyRequest splits a time range into overlapping slices and sends one Request per slice.
 * ApplyResults receives each slice's results through a callback, collects them, and redraws the
 * graph. `_sync` guards the pending-request list and the result list, which both paths share. A
 * live request is refused while earlier requests are still pending; a non-live request cancels any
 * pending requests first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;
using NoiseVibrationHarshness.Help;
using static NoiseVibrationHarshness.VibrationAnalyser;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

internal sealed class VibrationChartPanel : PrintableAnalysisControl
{
    /// <summary>
    /// Actions run on disposal; the constructor fills this with the step that removes the help
    /// handler it registered.
    /// </summary>
    private readonly IReadOnlyCollection<Action> _disposeActions;
    private bool _isLive;
    private int _lastRefreshTick;
    private NumericRange<double> _displayRange;
    private IContainer components = null;
    private SpectrumGraph _graph;
    /// <summary>
    /// Requests that are still outstanding. Each one is removed in ApplyResults once its callback
    /// finishes, whether or not its result was used.
    /// </summary>
    private readonly List<Request> _pendingRequests = new List<Request>();
    private readonly Lock _sync = new Lock();
    private readonly List<VibrationAnalyserAllChannelResults> _results = new List<VibrationAnalyserAllChannelResults>();

    public VibrationChartPanel()
    {
        InitializeComponent();
        _graph.AddVibrationSelectedHandler(InformationDisplayController.LoadHelpFileForGivenVibration);
        _disposeActions = new ReadOnlyCollection<Action>(new List<Action> { RemoveHelpHandler });
    }

    public override string ReportTitle
    {
        get
        {
            return StringLookup.itb(57000);
        }
    }

    public override string SectionName
    {
        get
        {
            return StringLookup.itb(56949);
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD XAxisRange
    {
        get
        {
            return _graph.GetXViewRange();
        }
        set
        {
            _graph.SetXViewRange(value);
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD YAxisRange
    {
        get
        {
            return _graph.GetYViewRange();
        }
        set
        {
            _graph.SetYViewRange(value);
        }
    }

    /// <summary>
    /// Maps to the graph's default X range, not to a separate Z axis. FindRange also reads that
    /// default X range to limit the part of each spectrum it measures.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD ZAxisRange
    {
        get
        {
            return _graph.GetDefaultXRange();
        }
        set
        {
            _graph.SetDefaultXRange(value);
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD PageRange
    {
        get
        {
            return _graph.GetFrequencyZoomRange();
        }
        set
        {
            _graph.SetFrequencyZoomRange(value);
        }
    }

    public override void Print(Graphics graphics, Rectangle bounds)
    {
        _graph.Print(graphics, bounds);
    }

    /// <summary>
    /// Runs once per issued slice and may be called from a worker thread, so all its work is done
    /// under `_sync`. The request stays in `_pendingRequests` until the finally block, so a count
    /// of 1 means this is the last outstanding slice.
    /// </summary>
    public override void ApplyResults(VibrationAnalyserAllChannelResults result, Request request)
    {
        lock (_sync)
        {
            try
            {
                // Cancelled or null requests add nothing; the finally block still removes a
                // non-null request.
                if (request == null || request.Cancelled)
                {
                    return;
                }

                if (result != null && result.FftResultsForCurrentDisplayMode.Any())
                {
                    _results.Add(result);
                }

                // Redraws after the last slice arrives. For non-live requests it also redraws
                // part-way, once enough ticks have passed since the last redraw.
                if (_pendingRequests.Count == 1 || !_isLive && Environment.TickCount - _lastRefreshTick > ConstantProvider.ith(454))
                {
                    _lastRefreshTick = Environment.TickCount;
                    _results.Sort(VibrationAnalyserAllChannelResultsLowestTimeComparer.Instance);
                    // The second argument counts results plus the requests still outstanding,
                    // leaving out the current one. For example, 3 stored results and 2 pending
                    // requests including this one give 4.
                    _graph.SetAnalysisResults(_results, _results.Count + _pendingRequests.Count - 1, _displayRange);

                    // On the first redraw while busy, the axes are fitted to the data, but only
                    // when the fitted span is longer than the threshold. The busy state is then
                    // cleared, so this fitting happens once per busy period.
                    if (IsBusy())
                    {
                        if (TryGetDisplayRange(out RangeD xRange) && xRange.Length > ConstantProvider.itk(1))
                        {
                            XAxisRange = xRange;
                        }

                        if (TryGetScaledRange(out RangeD yRange) && yRange.Length > ConstantProvider.itk(1))
                        {
                            YAxisRange = yRange;
                        }

                        SetBusy(false);
                    }

                    RefreshGraph();
                }
            }
            finally
            {
                if (request != null)
                {
                    _pendingRequests.Remove(request);
                }
            }
        }
    }

    public override void Reset2()
    {
        lock (_sync)
        {
            _graph.ResetView();
            _results.Clear();
        }

        // The redraw happens after the lock is released, and may be marshalled to the UI thread.
        RefreshGraph();
    }

    public override bool TryGetDisplayRange(out RangeD range)
    {
        range = FindRange(false, XAxisRange.Low);
        return range != null;
    }

    public override bool TryGetScaledRange(out RangeD range)
    {
        range = FindRange(true, YAxisRange.Low);
        return range != null;
    }

    public override bool TryApplyRequest(NumericRange<double> range, float sliceLength, bool live, DataRequest dataRequest)
    {
        lock (_sync)
        {
            // A live request is dropped while slices are still pending; the caller sees false.
            if (live && _pendingRequests.Count != 0)
            {
                return false;
            }

            if (!live)
            {
                CancelPendingRequests();
            }

            _isLive = live;
            _lastRefreshTick = Environment.TickCount;
            _results.Clear();

            if (live)
            {
                // A live view shows only a fixed-length window that ends at the end of the
                // requested range.
                _displayRange = new NumericRange<double>(range.End - ConstantProvider.itk(20), range.End);
            }
            else
            {
                _displayRange = range;
                // The busy form is closed when the range length differs from one slice length by
                // at least the tolerance.
                if (!(Math.Abs(range.Length - sliceLength) < ConstantProvider.itk(16)))
                {
                    CloseBusyFormSafe();
                }
            }

            // The slice count comes from the covered length divided by a step, capped at a
            // maximum. If the covered length is shorter than one step, the count is 0 and no
            // request is sent.
            int count = (int)Math.Min((_displayRange.Length + sliceLength) / ConstantProvider.itk(70), ConstantProvider.itk(71));
            for (int index = 0; index < count; index++)
            {
                // Slices are spread evenly, and the first one ends at the range start. For
                // example, start 0, length 10, slice 2 and count 4 give a spacing of 3, so the
                // slices start at -2, 1, 4 and 7.
                double start = _displayRange.Start + index * ((_displayRange.Length + sliceLength) / count) - sliceLength;
                Request request = new Request(new NumericRange<double>(start, start + sliceLength));
                // Each request is added to the pending list before `dataRequest` is called, so a
                // callback that arrives at once still finds it there.
                _pendingRequests.Add(request);
                dataRequest(request, ApplyResults);
            }
        }

        return true;
    }

    public override void Initialize()
    {
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        // Hiding the panel cancels outstanding slices, so their results are thrown away in
        // ApplyResults.
        if (!Visible)
        {
            CancelPendingRequests();
        }
    }

    protected override bool CanRefresh()
    {
        return _pendingRequests.Count == 0;
    }

    /// <summary>
    /// Marshals the call to the UI thread with BeginInvoke when called off it and a handle exists;
    /// otherwise it runs directly.
    /// </summary>
    private void CloseBusyFormSafe()
    {
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(CloseBusyForm));
            return;
        }

        CloseBusyForm();
    }

    private void RefreshGraph()
    {
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(RefreshGraphControl));
            return;
        }

        _graph.Refresh();
    }

    /// <summary>
    /// Finds the highest Y value across all stored spectra, looking only inside the graph's default
    /// X range converted to Hz. Only spectra whose IsAcceleration result differs from
    /// `acceleration` count, and infinite highs are skipped.
    /// </summary>
    private RangeD FindRange(bool acceleration, double low)
    {
        double highest = ConstantProvider.itk(67);
        if (_results != null)
        {
            foreach (VibrationAnalyserAllChannelResults channelResults in _results)
            {
                foreach (IVibrationAnalyserAllChannelResults fftResult in channelResults.FftResultsForCurrentDisplayMode.WhereNotNull())
                {
                    if (AccelerationUnitConverter.IsAcceleration(fftResult.UnitBase) == acceleration)
                    {
                        continue;
                    }

                    SignalF spectrum = fftResult.Spectrum;
                    RangeD spectrumRange = spectrum.GetRangeY(FrequencyUnitConverter.RpmToHz(_graph.GetDefaultXRange(), fftResult.FrequencyUnit));
                    if (highest < spectrumRange.High && !double.IsInfinity(spectrumRange.High))
                    {
                        highest = spectrumRange.High;
                    }
                }
            }
        }

        // Returns null if no spectrum raised the value above its starting constant, or if the
        // highest value is not above `low`.
        if (!(highest > low) || highest == ConstantProvider.itk(67))
        {
            return null;
        }

        // The upper bound is the highest value scaled by a constant factor, and the lower bound is
        // kept at `low`.
        return new RangeD(low, highest * ConstantProvider.itk(68));
    }

    private void CancelPendingRequests()
    {
        lock (_sync)
        {
            _pendingRequests.ForEach(request => request.Cancel());
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        if (disposing)
        {
            foreach (Action action in _disposeActions)
            {
                // Each action is invoked through a null-conditional call, so a null entry is
                // skipped.
                action?.Invoke();
            }
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        _graph = new SpectrumGraph();
        SuspendLayout();
        _graph.BackColor = Color.White;
        _graph.BorderStyle = BorderStyle.FixedSingle;
        _graph.SetDefaultXRange(new RangeD(ConstantProvider.itk(1), ConstantProvider.itk(7)));
        _graph.Dock = DockStyle.Fill;
        _graph.Location = new Point(0, 0);
        _graph.Name = StringLookup.itb(56882);
        _graph.Size = new Size(ConstantProvider.ith(481), ConstantProvider.ith(482));
        _graph.TabIndex = 0;
        _graph.SetXViewRange(new RangeD(ConstantProvider.itk(1), ConstantProvider.itk(0)));
        _graph.SetYViewRange(new RangeD(ConstantProvider.itk(1), ConstantProvider.itk(0)));
        AutoScaleDimensions = new SizeF(ConstantProvider.itj(38), ConstantProvider.itj(39));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_graph);
        Name = StringLookup.itb(55696);
        Size = new Size(ConstantProvider.ith(481), ConstantProvider.ith(482));
        ResumeLayout(false);
    }

    private void RemoveHelpHandler()
    {
        // Removes the same handler the constructor added, so the graph keeps no reference to the
        // help controller after disposal.
        _graph.RemoveVibrationSelectedHandler(InformationDisplayController.LoadHelpFileForGivenVibration);
    }

    private void RefreshGraphControl()
    {
        _graph.Refresh();
    }
}
