/*
 * Shows a signal history as four time-based channels (accelerometer, microphone, road speed and
 * rpm) and lets the user choose a time range on them by dragging with the mouse. The constructor
 * builds the graph, attaches the context menu and the interface manager, then picks the road speed
 * unit. UpdateChannels loads the history's signals into the channels. A left press records the
 * current range and which part is being dragged; moves and the release pass through DragSelection
 * into UpdateTimeMarkerFromNewViewRange, and the release sends the final range back to the manager
 * through ScrollData. The manager's selected-time event redraws the same markers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.TimeSignal;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Numerics;
using TorleLia;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

/// <summary>
///     This user control presents the microphone, the accelerometer, the vehicle speed, and the
///     engine speed recordings in graphical format with time as the horizontal axis.
/// </summary>
/// <seealso
///     cref="IPrintable" />
internal sealed partial class VibrationSignalPanel : UserControl, IPrintable
{
    /// <summary>
    /// Holds the range limits: UpdateChannels reads the rpm and road speed maxima from it, and
    /// ApplyRpmRange and ApplyRoadSpeed write them.
    /// </summary>
    private readonly VibrationSettings                 _settings;
    private readonly VibrationController               _controller;
    private          InterfaceManager                  _interfaceManager;
    /// <summary>
    /// Set by OnMouseDown, then read by DragSelection and by the cursor logic while the button
    /// stays down.
    /// </summary>
    private          DragPart                          _horizontalBorderUse;
    /// <summary>
    /// The selected range as it was at mouse down; a value here means a drag is in progress, and
    /// OnMouseUp sets it back to null.
    /// </summary>
    private          Nullable<NumericRange<double>>    _newViewRange;
    /// <summary>
    /// Road speed unit shown in the rpm/road speed band; ApplyUnit replaces it only when the unit
    /// name changes.
    /// </summary>
    private          UnitBase                          _roadSpeedUnitBase;
    /// <summary>
    /// Cached copy of the band marker held in MainGraph.Marker; it stays null until a selection has
    /// been drawn over a history with data.
    /// </summary>
    private          RpmRoadSpeedBand                  _rpmRoadSpeedBand;
    private          SignalContextMenu                 timeSignalContextMenu;
    private          EventHandler<ConnectionEventArgs> TimeSignalMarkerYValuesChanged;
    private          Action<bool>                      timeSignalVisibilityChanged;
    /// <summary>
    /// Current selected time range: the value GetSelectedRange returns, used for printing, for
    /// scrolling and for placing the markers.
    /// </summary>
    private          NumericRange<double>              timeSignalVisibleRange;
    private          int                               _page        = 0;
    private          int                               _printHeight = 0;
    /// <summary>
    /// Supplies the title, which GetFileName also uses for the context menu's file names, with an
    /// empty string when it is unset.
    /// </summary>
    private          Func<string>                      saveDialogFilePath;
    private global::System.ComponentModel.IContainer components;
    private global::NoiseVibrationHarshness.Gui.RecordAndAnalyze.SignalViewGearChange MainGraph;

    /// <summary>
    /// Initializes a new instance of the <see cref="VibrationSignalPanel"/> class.
    /// </summary>
    /// <param name="measureSaveRequested">A delegate to call for requesting a save operation.</param>
    /// <param name="intf">InterfaceManager value.</param>
    /// <param name="settings">VibrationSettings value.</param>
    /// <param name="newController">The vibration controller holding the range settings.</param>
    public VibrationSignalPanel(
        Action<Func<CancellationToken, ISignalHistorySavable>> measureSaveRequested,
        InterfaceManager                                       intf,
        VibrationSettings                                      settings,
        VibrationController                                    newController
    )
    {
        _settings   = settings;
        _controller = newController;

        // Must run before the next steps, which all configure MainGraph.
        InitializeComponent();

        MainGraph.Text = Resources.TimeSignalUserControl_CompleteSignalHistory;
        // The context menu created here is disposed in Dispose.
        InitializeContextMenu(measureSaveRequested, intf);
        // The three events subscribed here are removed again in Dispose.
        AttachInterfaceManager(intf);

        // The unit comes from the common options when they can be resolved; a missing option, a
        // null value or a unit with no base falls back to the RoadSpeedKph base.
        if (Velbebex.SimpleIoC.Current.CanResolve<ICommonOptions>())
        {
            Option   modalOption1 = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(StringLookup.itb(56126));
            Unit     unit;
            if (modalOption1 == null)
                unit = null;
            else
                unit = (Unit)modalOption1.Value;
            UnitBase unitBase = unit?.Base;
            if (unitBase == null)
                unitBase = new RoadSpeedKph().Base;
            _roadSpeedUnitBase = unitBase;
            // Returns so the fallback below applies only when the options cannot be resolved at
            // all.
            return;
        }
        _roadSpeedUnitBase = new RoadSpeedKph().Base;
    }

    /// <summary>
    /// Subscribes to the event raised when the band image is clicked, using a lock-free loop: it
    /// combines the delegates and retries whenever another thread changed the field between the
    /// read and the swap.
    /// </summary>
    public void AddPickedHandler(EventHandler<ConnectionEventArgs> value)
    {
        EventHandler<ConnectionEventArgs> picked;
        EventHandler<ConnectionEventArgs> comparand = TimeSignalMarkerYValuesChanged;
        do
        {
            picked = comparand;
            EventHandler<ConnectionEventArgs> value2 = (EventHandler<ConnectionEventArgs>)Delegate.Combine(
                picked,
                value
            );
            comparand = Interlocked.CompareExchange(
                ref TimeSignalMarkerYValuesChanged,
                value2,
                picked
            );
        } while (comparand != picked);
    }

    /// <summary>
    /// Same retry loop as AddPickedHandler, removing the handler instead; removing one that was
    /// never added leaves the list unchanged.
    /// </summary>
    public void RemovePickedHandler(EventHandler<ConnectionEventArgs> value)
    {
        EventHandler<ConnectionEventArgs> picked;
        EventHandler<ConnectionEventArgs> comparand = TimeSignalMarkerYValuesChanged;
        do
        {
            picked = comparand;
            EventHandler<ConnectionEventArgs> value2 = (EventHandler<ConnectionEventArgs>)Delegate.Remove(
                picked,
                value
            );
            comparand = Interlocked.CompareExchange(
                ref TimeSignalMarkerYValuesChanged,
                value2,
                picked
            );
        } while (comparand != picked);
    }

    /// <summary>
    /// Adds a listener for the visibility changes reported by the context menu's cancel callback,
    /// using the same compare-and-swap retry loop.
    /// </summary>
    public void AddVisibilityHandler(Action<bool> value)
    {
        Action<bool> action;
        Action<bool> comparand = timeSignalVisibilityChanged;
        do
        {
            action = comparand;
            Action<bool> value2 = (Action<bool>)Delegate.Combine(
                action,
                value
            );
            comparand = Interlocked.CompareExchange(
                ref timeSignalVisibilityChanged,
                value2,
                action
            );
        } while (comparand != action);
    }

    /// <summary>
    /// Removes a visibility listener with the same compare-and-swap retry loop.
    /// </summary>
    public void RemoveVisibilityHandler(Action<bool> value)
    {
        Action<bool> action;
        Action<bool> comparand = timeSignalVisibilityChanged;
        do
        {
            action = comparand;
            Action<bool> value2 = (Action<bool>)Delegate.Remove(
                action,
                value
            );
            comparand = Interlocked.CompareExchange(
                ref timeSignalVisibilityChanged,
                value2,
                action
            );
        } while (comparand != action);
    }

    #region IPrintable Members

    /// <summary>
    /// Range that printing and scrolling act on; it is only changed through SetVisibleTimeRange.
    /// </summary>
    public NumericRange<double> GetSelectedRange() => timeSignalVisibleRange;

    private void SetVisibleTimeRange(NumericRange<double> value) => timeSignalVisibleRange = value;

    /// <summary>
    /// Gets or sets the Page
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Int32 Page
    {
        // Only stored here; no code in this control reads it.
        get => _page;
        set => _page = value;
    }

    /// <summary>
    /// Gets or sets the Print Height
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Int32 PrintHeight
    {
        get => _printHeight;
        set => _printHeight = value;
    }

    public Func<string> GetTitleProvider() => saveDialogFilePath;

    public void SetTitleProvider(Func<string> value) => saveDialogFilePath = value;

    /// <summary>
    /// Print output on the provided graphics context at the given rectangle.
    /// </summary>
    /// <param name="g">Graphics context to output to.</param>
    /// <param name="rectangleF">Bounding rectangle to print within.</param>
    public void Print(Graphics g, Rectangle rectangleF)
    {
        // The finally block repaints the on-screen view after printing whenever time markers
        // exist, even if printing throws.
        try
        {
            MainGraph.Print(g, rectangleF);
        }
        finally
        {
            if (MainGraph.Marker.OfType<SignalTimeMarker>().Any()) MainGraph.Invalidate();
        }
    }

    #endregion

    /// <summary>
    /// Loads the signals of the signal history into the channels of the graph.
    /// </summary>
    public void UpdateChannels()
    {
        // Accelerometer and microphone go through SetChannelAndData with their own thresholds; rpm
        // (channel 3) and road speed (channel 2) take fixed ranges from zero up to the controller
        // limits.
        SignalHistory signalHistory       = _interfaceManager.SignalHistory;
        Signal        accelerometerSignal = signalHistory.AggregatedAccelerometerSignal;
        Signal        microphoneSignal    = signalHistory.AggregatedMicSignal;
        SetChannelAndData(MainGraph, ChannelKind.Accelerometer, accelerometerSignal, GraphScales.GetYAxisThresholdValueForSignalHistory(accelerometerSignal?.UnitY));
        SetChannelAndData(MainGraph, ChannelKind.Microphone,    microphoneSignal,    GraphScales.GetYAxisThresholdValueForSignalHistory(microphoneSignal?.UnitY));
        ISignalViewChannel rpmChannel = MainGraph.Channel[3];
        rpmChannel.RangeY = new RangeD(0, _controller.RpmRange);
        rpmChannel.Signal = signalHistory.RpmSignal;
        ISignalViewChannel roadSpeedChannel = MainGraph.Channel[2];
        roadSpeedChannel.RangeY = new RangeD(0, _controller.RoadSpeedRangeUpperBound);
        roadSpeedChannel.Signal = signalHistory.RoadSpeedSignal;
        MainGraph.UpdateGearChange(signalHistory.GearSignal);
        // The view starts from the history range, with its end raised to the longest signal time:
        // a range of 0..8 with a maximum signal time of 9.5 becomes 0..9.5. With no range, the
        // view is left as it is.
        Nullable<NumericRange<double>> range = _interfaceManager.SignalHistory.Range;
        if (range.HasValue)
        {
            // Make sure the view covers at least the maximum signal time
            NumericRange<double> fullRange = _interfaceManager.SignalHistory.Range.Value;
            fullRange        = new NumericRange<double>(fullRange.Start, Math.Max(fullRange.End, _interfaceManager.SignalHistory.MaximumSignalTimeInSeconds));
            MainGraph.RangeX = fullRange.ToBrivaVikRange();
        }
        UpdateMarkerDisplay();
    }

    /// <summary>
    /// Scrolls the signal history to a window of the given length at the end of the signal.
    /// </summary>
    /// <param name="factor">Length of the window.</param>
    public void ClampScroll(double factor)
    {
        // Shows the last window of the given length: for a signal spanning 0..12 and a factor of
        // 5, the length is min(5, 12) = 5 and the start is max(0, 7) = 7. A factor of 20 gives 0
        // and 12, so the whole signal.
        double offset;
        double offset1;
        UpdateChannels();
        // Reloads the channels first so the range comes from current data; First throws if no
        // channel has a signal.
        ISignalViewChannel originalChannel = MainGraph.Channel.First(static channel => channel.Signal != null);
        RangeD xRange = originalChannel.Signal.RangeX;
        double low  = xRange.Low;
        double high = xRange.High;
        offset  = Math.Min(factor, high - low);
        offset1 = Math.Max(low, high - factor);
        _interfaceManager.ScrollData(offset1, offset);
    }

    /// <summary>
    /// Updates the visibility of the markers.
    /// </summary>
    /// <param name="visible">Visibility flag.</param>
    public void SetChannelsVisible(bool visible)
    {
        // Either marker may not be on the graph yet, so null entries are skipped.
        List<IVisible> visibles = [
            GetCurrentSignalValueMarker(),
            GetRpmRoadSpeedBand()
        ];
        foreach (IVisible visible2 in visibles)
        {
            if (visible2 == null) continue;
            visible2.Visible = visible;
        }
    }

    /// <summary>
    /// Ignored while capturing; otherwise it moves the history's current marker forward and scrolls
    /// to the new marker's start.
    /// </summary>
    public void StepForward()
    {
        if (_interfaceManager.Capturing) return;
        _interfaceManager.SignalHistory.Forward();
        NumericRange<double> marker = _interfaceManager.SignalHistory.CurrentSignalMarker;
        double start = marker.Start;
        _interfaceManager.ScrollData(start);
    }

    /// <summary>
    /// Mirror of StepForward, moving the history's marker back.
    /// </summary>
    public void StepBack()
    {
        if (_interfaceManager.Capturing) return;
        _interfaceManager.SignalHistory.Back();
        NumericRange<double> marker = _interfaceManager.SignalHistory.CurrentSignalMarker;
        double start = marker.Start;
        _interfaceManager.ScrollData(start);
    }

    /// <summary>
    /// Restores the rpm range from the controller, clears the selection and the graph, and hides
    /// the first two Y axes until UpdateChannels shows them again.
    /// </summary>
    public void ResetView()
    {
        if (_controller != null)
        {
            MainGraph.Channel[3].RangeY = new RangeD(0, _controller.RpmRange);
        }
        _interfaceManager.ClearCurrentSelection();
        MainGraph.Clear();
        MainGraph.AxesY[1].Visible = false;
        MainGraph.AxesY[0].Visible = false;
    }

    /// <summary>
    /// Calls from another thread are reposted to the UI thread once the handle exists; a call that
    /// still needs invoking without a handle is dropped.
    /// </summary>
    public void ApplyRpmRange(double rpm)
    {
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(() => ApplyRpmRange(rpm)));
            return;
        }
        if (InvokeRequired) return;
        VibrationController controller = _controller;
        if (controller == null) return;
        // Only the controller changes here; the rpm channel takes the new range on the next
        // UpdateChannels or ResetView.
        controller.RpmRange = (float)rpm;
    }

    /// <summary>
    /// Same thread handling as ApplyRpmRange; it stores the speed as the road speed upper bound,
    /// then passes its unit to ApplyUnit.
    /// </summary>
    public void ApplyRoadSpeed(VehicleSpeed speed)
    {
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(() => ApplyRoadSpeed(speed)));
            return;
        }
        if (InvokeRequired) return;
        if (_controller == null) return;
        _controller.RoadSpeedRangeUpperBound = (float)speed.Value;
        ApplyUnit(speed.Units);
    }

    /// <summary>
    /// Units are compared by name; only a change redraws the band for the current selection so it
    /// shows the new unit.
    /// </summary>
    public void ApplyUnit(UnitBase unitBase)
    {
        string proposedNewUnitBaseName   = unitBase.Name;
        string activeSettingUnitBaseName = _roadSpeedUnitBase?.Name;
        if (proposedNewUnitBaseName != activeSettingUnitBaseName)
        {
            _roadSpeedUnitBase = unitBase;
            UpdateTimeMarkerFromNewViewRange(GetSelectedRange());
        }
    }

    /// <summary>
    /// The channel kind's number is used as both the channel index and the Y axis index. A null
    /// signal hides the channel and its axis.
    /// </summary>
    private static void SetChannelAndData(
        SignalView  mainGraph,
        ChannelKind channel,
        Signal      signal,
        double      threshold
    )
    {
        ISignalViewChannel yAxis = mainGraph.Channel[(int)channel];
        SignalViewAxis     YAxis = mainGraph.AxesY[(int)channel];
        yAxis.AxisYIndex = (int)channel;
        bool visible1 = signal != null;
        YAxis.Visible = visible1;
        yAxis.Visible = visible1;
        if (signal != null)
        {
            // A signal whose peak stays within the threshold gets a fixed symmetric range: with a
            // threshold of 2, a peak of 1.5 shows on -2..2, while a peak of 3 switches to auto
            // scaling.
            if (signal.RangeY.High <= threshold)
            {
                yAxis.AutoScaleY = false;
                yAxis.RangeY     = new RangeD(-threshold, threshold);
            }
            else
            {
                yAxis.AutoScaleY = true;
                yAxis.AutoScale  = true;
            }
        }
        yAxis.Signal = signal;
    }

    /// <summary>
    /// Adds a green time marker for the range and redraws at once.
    /// </summary>
    private static void AddChartMarker(
        SignalView           timeSignal,
        NumericRange<double> viewRange
    )
    {
        SignalTimeMarker timeSignalMarker = new SignalTimeMarker(viewRange)
        {
            SetLineForeColor = Color.Green
        };
        timeSignal.Marker.Add(timeSignalMarker);
        timeSignal.Refresh();
    }

    /// <summary>
    /// Central redraw for a new selection: it moves or creates the yellow marker at the range
    /// start, then updates the band and the time markers.
    /// </summary>
    private void UpdateTimeMarkerFromNewViewRange(NumericRange<double> viewRange)
    {
        SelectionMarker selectionMarker = GetCurrentSignalValueMarker();
        if (selectionMarker == null)
        {
            SelectionMarker newMarker = new SelectionMarker(viewRange.Start);
            newMarker.SetForeColor(Color.Yellow);
            selectionMarker = newMarker;
            MainGraph.Marker.Add(selectionMarker);
        }
        else
        {
            selectionMarker.SetDbValue(viewRange.Start);
        }

        SignalHistory history = _interfaceManager.SignalHistory;
        // With no history data, only the yellow marker is updated and the band is not created.
        if (history.Signals.AllElementsHoldDefaultValue) return;
        _rpmRoadSpeedBand = GetRpmRoadSpeedBand();
        if (_rpmRoadSpeedBand == null)
        {
            // The band gets IsCapturing as a delegate, so it can check the live capture state.
            _rpmRoadSpeedBand = new RpmRoadSpeedBand(IsCapturing);
            MainGraph.Marker.Add(_rpmRoadSpeedBand);
        }
        try
        {
            SetVisibleTimeRange(viewRange);
            _rpmRoadSpeedBand.SetRangeX(GetSelectedRange().ToBrivaVikRange());
            _rpmRoadSpeedBand.SetValueUnit(_roadSpeedUnitBase);
            // Rpm and speed are reset to zero first, so if indexing below throws, or the start
            // lies past a signal's end, the band shows zero.
            _rpmRoadSpeedBand.SetRpm(0);
            _rpmRoadSpeedBand.SetSpeed(0);
            if (history.RpmSignal.RangeX.Includes(viewRange.Start))
            {
                // Reads the sample one past the index that ConvertX gives for the start time.
                int rangeRpm = history.RpmSignal.ConvertX(viewRange.Start);
                rangeRpm += 1;
                _rpmRoadSpeedBand.SetRpm((uint)history.RpmSignal.Data[rangeRpm].Y);
            }
            else if (viewRange.Start < history.RpmSignal.RangeX.Low)
            {
                _rpmRoadSpeedBand.SetRpm((uint)history.RpmSignal.Data.FirstOrDefault().Y);
            }

            if (history.RoadSpeedSignal.RangeX.Includes(viewRange.Start))
            {
                int rangeRoadSpeed = history.RoadSpeedSignal.ConvertX(viewRange.Start);
                rangeRoadSpeed += 1;
                _rpmRoadSpeedBand.SetSpeed((uint)history.RoadSpeedSignal.Data[rangeRoadSpeed].Y);
            }
            else if (viewRange.Start < history.RoadSpeedSignal.RangeX.Low)
            {
                _rpmRoadSpeedBand.SetSpeed((uint)history.RoadSpeedSignal.Data.FirstOrDefault().Y);
            }
        }
        catch (ArgumentOutOfRangeException)
        {
        }

        // When the number of time markers on the graph differs from the history's count, a marker
        // is added for each history range.
        IReadOnlyCollection<NumericRange<double>> signalMarkers = history.SignalMarkers;
        if (MainGraph.Marker.Count(static marker => marker is SignalTimeMarker)
         != signalMarkers.Count)
        {
            foreach (NumericRange<double> range in signalMarkers)
            {
                AddChartMarker(MainGraph, range);
            }
        }
        UpdateMarkerDisplay();
    }

    /// <summary>
    /// Configures four channels, each with its own Y axis. The axes are added in channel order, so
    /// axis index equals channel index: accelerometer and microphone on the left, road speed (red)
    /// and rpm (blue) on the right.
    /// </summary>
    private void AttachInterfaceManager(InterfaceManager intf)
    {
        Pen    pen;
        double threshold;
        _interfaceManager = intf;
        _interfaceManager.PlaceSignalMarkerRequested                  += OnPlaceSignalMarkerRequested;
        _interfaceManager.RemoveSignalMarkerRequested                 += RemoveTimeSignalMarker;
        _interfaceManager.SignalHistorysSelectedTimeOrDurationChanged += SignalMarkerTimeTagChanged;
        pen                      = Pens.Black;
        MainGraph.BorderStyle    = BorderStyle.None;
        MainGraph.BackColor      = Color.White;
        MainGraph.Title.Visible  = false;
        MainGraph.LabelX.Visible = false;
        MainGraph.LabelY.Visible = false;
        MainGraph.Padding        = new Padding(0);
        MainGraph.MouseMode      = MouseModes.Select;
        MainGraph.ChannelCount   = 4;
        // A null unit gives the default threshold, which sets the accelerometer's symmetric
        // starting range.
        threshold = GraphScales.GetYAxisThresholdValueForSignalHistory(null);
        MainGraph.AxesY.Add(true, LeftRightAlignment.Left, pen.Color);
        ISignalViewChannel accelerometerChannel = MainGraph.Channel[0];
        accelerometerChannel.AxisYIndex = 0;
        accelerometerChannel.Visible    = true;
        accelerometerChannel.AutoScaleY = false;
        accelerometerChannel.RangeY     = new RangeD(-threshold, threshold);
        accelerometerChannel.Pen        = pen;
        // The microphone pen is a blend of the scope channel B line color and black.
        pen = new Pen(Velbebex.Windows.Forms.ColorExtensions.LinearInterpolate(ColoredGraphLineStyles.GetLineStyle(ScopeChannelIndex.B).Color, Color.Black, ConstantProvider.itk(63)));
        MainGraph.AxesY.Add(true, LeftRightAlignment.Left, pen.Color);
        ISignalViewChannel microphoneChannel = MainGraph.Channel[1];
        microphoneChannel.AxisYIndex = 1;
        microphoneChannel.Visible    = true;
        microphoneChannel.AutoScaleY = false;
        microphoneChannel.RangeY     = new RangeD(0, ConstantProvider.itk(64));
        microphoneChannel.Pen        = pen;
        MainGraph.AutoScale = true;
        using (FontFamily fontFamily = new FontFamily(StringLookup.itb(54743)))
        {
            MainGraph.AxesY.Add(true, LeftRightAlignment.Right, new Font(fontFamily, ConstantProvider.itj(36), FontStyle.Bold, GraphicsUnit.Pixel), Color.Red, (ContentAlignment)ConstantProvider.ith(41), false);
            MainGraph.AxesY.Add(true, LeftRightAlignment.Right, new Font(fontFamily, ConstantProvider.itj(36), FontStyle.Bold, GraphicsUnit.Pixel), Color.Blue, (ContentAlignment)ConstantProvider.ith(41), false);
            ISignalViewChannel roadSpeedChannel = MainGraph.Channel[2];
            roadSpeedChannel.AxisYIndex = 2;
            roadSpeedChannel.RangeY     = new RangeD(0, ConstantProvider.itk(19));
            roadSpeedChannel.Visible    = true;
            roadSpeedChannel.AutoScale  = true;
            roadSpeedChannel.Text       = Resources.TimeSignalUserControl_AttachInterfaceManager_Road_Speed;
            roadSpeedChannel.Pen        = Pens.Red;
            ISignalViewChannel rpmChannel = MainGraph.Channel[3];
            rpmChannel.AxisYIndex = 3;
            rpmChannel.RangeY     = new RangeD(0, ConstantProvider.itk(17));
            rpmChannel.Visible    = true;
            rpmChannel.AutoScale  = true;
            rpmChannel.Text       = Resources.VibrationAnalyser_InitializeComponent_RPM;
            rpmChannel.Pen        = Pens.Blue;
        }
    }

    /// <summary>
    /// Menu callbacks come back into this control: GetFileName for names, OnVisibilityChanged for
    /// cancel and InvokeOnUiThread for UI work.
    /// </summary>
    private void InitializeContextMenu(
        Action<Func<CancellationToken, ISignalHistorySavable>> measureSaveRequested,
        InterfaceManager                                       intf
    )
    {
        SignalContextMenu contextMenu = new SignalContextMenu(measureSaveRequested, intf, _settings);
        contextMenu.SetFileNameProvider(GetFileName);
        contextMenu.SetCancelCallback(OnVisibilityChanged);
        contextMenu.SetUiInvoker(InvokeOnUiThread);
        timeSignalContextMenu = contextMenu;
        timeSignalContextMenu.Opening += OnContextMenuOpening;
        MainGraph.ContextMenuStrip = timeSignalContextMenu;
    }

    private void OnVisibilityChanged(bool visible)
    {
        timeSignalVisibilityChanged?.Invoke(visible);
    }

    private string GetFileName()
    {
        Func<string> provider = GetTitleProvider();
        string fileName = provider?.Invoke();
        return fileName ?? string.Empty;
    }

    /// <summary>
    /// Returns the last time marker whose drawn rectangles contain the point, or null when none do.
    /// </summary>
    private SignalTimeMarker GetClosestSignalMarker(Point location)
    {
        SignalTimeMarker vrSignalTimeMarker = null;
        foreach (SignalTimeMarker dSignalTimeMarker in MainGraph.Marker.OfType<SignalTimeMarker>())
        {
            List<Rectangle> lastDrawnLocation = dSignalTimeMarker.LastDrawnLocation;
            if (lastDrawnLocation.Any(rectangle => rectangle.Contains(location)))
            {
                vrSignalTimeMarker = dSignalTimeMarker;
            }
        }
        return vrSignalTimeMarker;
    }

    private SelectionMarker GetCurrentSignalValueMarker() => MainGraph.Marker.OfType<SelectionMarker>().FirstOrDefault();

    private RpmRoadSpeedBand GetRpmRoadSpeedBand() => MainGraph.Marker.OfType<RpmRoadSpeedBand>().FirstOrDefault();

    /// <summary>
    /// Turns the pointer's offset from the press point into a new selection. A move shifts both
    /// ends by the same delta: pressing at 4 s and dragging to 6 s moves 1..3 to 3..5. ResizeStart
    /// keeps the range start as the anchor and ResizeEnd keeps the range end, with the pointer
    /// setting the other bound. None spans from the press point to the pointer.
    /// </summary>
    private void DragSelection(SignalView signalView, Point mouseXPosit, NumericRange<double> viewRange)
    {
        // No movement since the press leaves the selection unchanged.
        if (signalView.MouseDownPos == mouseXPosit) return;
        double downX = signalView.XAxis.ScreenToSignalX(signalView.MouseDownPos.X);
        double px    = signalView.XAxis.ScreenToSignalX(mouseXPosit.X);
        double start;
        double end;
        switch (_horizontalBorderUse)
        {
            case DragPart.Move:
            {
                start = px - downX + viewRange.Start;
                end   = px - downX + viewRange.End;
                break;
            }
            case DragPart.ResizeStart:
            {
                start = Math.Min(viewRange.Start, px);
                end   = Math.Max(viewRange.Start, px);
                break;
            }
            case DragPart.ResizeEnd:
            {
                start = Math.Min(viewRange.End, px);
                end   = Math.Max(viewRange.End, px);
                break;
            }
            default:
            {
                start = Math.Min(downX, px);
                end   = Math.Max(downX, px);
                break;
            }
        }

        // A start outside the axis range is clamped to the nearest axis bound, and the end falls
        // back to the end the range had at mouse down.
        if (start < signalView.XAxis.RangeX.Low)
        {
            start = signalView.XAxis.RangeX.Low;
            end   = viewRange.End;
        }
        else if (start > signalView.XAxis.RangeX.High)
        {
            start = signalView.XAxis.RangeX.High;
            end   = viewRange.End;
        }

        // Stores the range before the redraw, which reads it back through GetSelectedRange.
        SetVisibleTimeRange(new NumericRange<double>(start, end));
        UpdateTimeMarkerFromNewViewRange(GetSelectedRange());
    }

    /// <summary>
    /// Based on the current position of the mouse determine if a left mouse button click
    /// is going to resize or move the selected range. Then show that through the mouse
    /// cursor icon.
    /// </summary>
    /// <param name="mouseXPosit">Current mouse position in screen coordinates.</param>
    private void SetCursorBasedProspectiveAction(Point mouseXPosit)
    {
        // Checked in order: the cursor for an active drag, the default over the band image, an
        // open hand inside the range, a split cursor within a pixel margin of the edges, and the
        // default otherwise.
        double px = MainGraph.XAxis.ScreenToSignalX(mouseXPosit.X);
        if (_newViewRange.HasValue)
        {
            Cursor cursor;
            switch (_horizontalBorderUse)
            {
                case DragPart.Move:
                {
                    cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandClosed;
                    break;
                }
                case DragPart.ResizeStart:
                case DragPart.ResizeEnd:
                {
                    cursor = Cursors.VSplit;
                    break;
                }
                default:
                {
                    cursor = Cursors.Default;
                    break;
                }
            }
            Cursor = cursor;
            return;
        }

        if (_rpmRoadSpeedBand != null && _rpmRoadSpeedBand.HitsImage(mouseXPosit))
        {
            Cursor = Cursors.Default;
            return;
        }

        if (GetSelectedRange().Contains(px))
        {
            Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandOpen;
            return;
        }

        // The inside of the range was handled above, so this matches only the margins just outside
        // each edge.
        if (mouseXPosit.X > MainGraph.XAxis.SignalToScreenX(GetSelectedRange().Start) - ConstantProvider.ith(47)
         && mouseXPosit.X < MainGraph.XAxis.SignalToScreenX(GetSelectedRange().End) + ConstantProvider.ith(47))
        {
            Cursor = Cursors.VSplit;
            return;
        }
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Update the attached interface manager with the current selection.
    /// </summary>
    private void HandleScroll()
    {
        // Sends start and length to the manager; nothing happens while capturing.
        if (_interfaceManager.Capturing)
            return;
        NumericRange<double> selectedRange = GetSelectedRange();
        double length = selectedRange.End - GetSelectedRange().Start;
        _interfaceManager.ScrollData(GetSelectedRange().Start, length);
    }

    private void OnPlaceSignalMarkerRequested(object sender, SignalMarkerEventArgs e)
    {
        AddChartMarker(MainGraph, e.MarkerLocation);
    }

    /// <summary>
    /// Removes and disposes the first time marker whose mark equals the requested location; with no
    /// match, nothing changes.
    /// </summary>
    private void RemoveTimeSignalMarker(object sender, SignalMarkerEventArgs e)
    {
        SignalTimeMarker signalTimeMarker = null;
        foreach (Marker marker in MainGraph.Marker)
        {
            if (marker is not SignalTimeMarker signalTimeMarker1)
                continue;
            if (signalTimeMarker1.SignalMark == e.MarkerLocation)
            {
                signalTimeMarker = signalTimeMarker1;
                break;
            }
        }
        if (signalTimeMarker != null)
        {
            MainGraph.Marker.Remove(signalTimeMarker);
            signalTimeMarker.Dispose();
            Refresh();
        }
    }

    /// <summary>
    /// Handle a mouse move event.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">Event arguments.</param>
    private void OnSignalViewMove(object sender, MouseEventArgs e)
    {
        // Dragging needs the left button, a press recorded by OnMouseDown, and neither capture nor
        // playback; the cursor is updated on every move.
        SignalView userControl = sender as SignalView;
        if (userControl != null
         && !_interfaceManager.Capturing
         && !_interfaceManager.Playing
         && _newViewRange.HasValue
         && e.Button == MouseButtons.Left)
        {
            DragSelection(userControl, e.Location, _newViewRange.Value);
            Refresh();
        }
        SetCursorBasedProspectiveAction(e.Location);
    }

    private void OnMouseUp(object sender, MouseEventArgs e)
    {
        SignalView view = sender as SignalView;
        if (view == null
         || _interfaceManager.Capturing
         || _interfaceManager.Playing
         || !_newViewRange.HasValue
         || e.Button != MouseButtons.Left)
            return;

        DragSelection(view, e.Location, _newViewRange.Value);
        NumericRange<double> selectedRange = GetSelectedRange();
        // A selection past the axis end is shifted back to end there, keeping the length from
        // mouse down: with an axis end of 10 and a 2 s range, it becomes 8..10.
        if (selectedRange.End > view.XAxis.RangeX.High)
        {
            double               maxX      = view.XAxis.RangeX.High;
            NumericRange<double> dragRange = _newViewRange.Value;
            SetVisibleTimeRange(new NumericRange<double>(maxX - dragRange.Length, view.XAxis.RangeX.High));
            UpdateTimeMarkerFromNewViewRange(GetSelectedRange());
        }

        // Clearing this ends the drag before the range is sent on.
        _newViewRange = null;
        // The manager is scrolled only when the history has an active signal.
        if (_interfaceManager.SignalHistory.SignalActive)
        {
            HandleScroll();
        }
        SetCursorBasedProspectiveAction(e.Location);
        Refresh();
    }

    private void SignalMarkerTimeTagChanged(
        object                                 sender,
        SelectedTimeOrDurationChangedEventArgs e
    )
    {
        // Time and duration become a range: a time of 3 with a duration of 2 gives 3..5.
        UpdateTimeMarkerFromNewViewRange(new NumericRange<double>(e.Time, e.Time + e.Duration));
    }

    private void OnMouseDown(object sender, MouseEventArgs e)
    {
        if (_interfaceManager.Capturing || e.Button != MouseButtons.Left)
            return;
        // A press stops playback before a drag can start.
        if (_interfaceManager.Playing)
        {
            _interfaceManager.Stop(false);
        }

        // A click on the band image starts no drag. It reads rpm and road speed at the band's
        // start time and raises the picked event with the screen cursor position. Road speed is 0
        // when its signal is missing, empty or out of range, and with no usable rpm value no event
        // is raised at all.
        if (_rpmRoadSpeedBand != null && _rpmRoadSpeedBand.HitsImage(e.Location))
        {
            XYSignalD rpmSignal = _interfaceManager.SignalHistory.RpmSignal;
            double    vx        = _rpmRoadSpeedBand.RangeX.Low;
            if (rpmSignal == null || rpmSignal.RangeX.Excludes(vx))
                return;
            int vy = rpmSignal.DataLength == 0 ? 0 : (int)rpmSignal.GetY(vx);
            int vh = 0;
            XYSignalD roadSpeedSignal = _interfaceManager.SignalHistory.RoadSpeedSignal;
            if (roadSpeedSignal != null
             && roadSpeedSignal.DataLength != 0
             && roadSpeedSignal.RangeX.Includes(vx))
            {
                vh = (int)_interfaceManager.SignalHistory.RoadSpeedSignal.GetY(vx);
            }
            TimeSignalMarkerYValuesChanged?.Invoke(this, new ConnectionEventArgs(vy, vh, Cursor.Position));
            UpdateTimeMarkerFromNewViewRange(GetSelectedRange());
            return;
        }

        // Records the range at press time; the drag part follows from where the press lies against
        // the on-screen edges.
        _newViewRange = GetSelectedRange();
        int startX = MainGraph.XAxis.SignalToScreenX(GetSelectedRange().Start);
        int endX   = MainGraph.XAxis.SignalToScreenX(GetSelectedRange().End);
        if (e.X > startX && e.X < endX)
        {
            _horizontalBorderUse = DragPart.Move;
        }
        else if (e.X > startX - ConstantProvider.ith(47) && e.X < startX)
        {
            _horizontalBorderUse = DragPart.ResizeEnd;
        }
        else if (e.X < endX + ConstantProvider.ith(47) && e.X > endX)
        {
            _horizontalBorderUse = DragPart.ResizeStart;
        }
        else
        {
            _horizontalBorderUse = DragPart.None;
        }
        SetCursorBasedProspectiveAction(e.Location);
    }

    private bool IsCapturing() => _interfaceManager.Capturing;

    /// <summary>
    /// Runs the action on the UI thread and waits for it to finish when called from another thread.
    /// </summary>
    private void InvokeOnUiThread(Action action)
    {
        if (InvokeRequired)
        {
            Invoke(action);
            return;
        }
        action();
    }

    /// <summary>
    /// The numbers are used as both channel and axis indices in SetChannelAndData.
    /// </summary>
    public enum ChannelKind
    {
        Accelerometer = 0,
        Microphone    = 1,
        Rpm           = 2,
        RoadSpeed     = 3
    }

    /// <summary>
    /// Which part of the selection a drag changes; None makes a new range from the press point.
    /// </summary>
    private enum DragPart
    {
        None        = 0,
        Move        = 1,
        ResizeStart = 2,
        ResizeEnd   = 3
    }
}
