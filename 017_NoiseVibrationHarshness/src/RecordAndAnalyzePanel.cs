/*
 * A WinForms user control that puts a frequency tracker panel in the top half of a horizontal
 * split and, below it, a table holding a signal panel over a row of transport-style buttons.
 * Button clicks go either to an InterfaceManager (playback, seeking, markers) or to a
 * VibrationAnalyser (capture, gears, reset). The constructor builds the child controls first, then
 * subscribes the button events and stores the manager and analyser that the later handlers use.
 * Display ranges are persisted two ways, as a tagged binary block (Save and Load) and as XML
 * (WriteSettingsXml and LoadXml). Tach events are subscribed by AttachTach and removed by
 * DetachTach or Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using QuavoRix.EventTypes;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Numerics;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

/// <summary>Wrapper that combines the Record and Analyse controls.</summary>
internal sealed class VibrationView : UserControl {
    #region Fields

    public const String GraphViewsKey = "GraphViews";
    private const String FrequencyViewRangesKey = "FrequencyViewRanges";
    private const String MicDisplayRangeKey = "MicDisplayRange";
    private const String AccelDisplayRangeKey = "AccelDisplayRange";
    private InterfaceManager _interfaceManager;
    private VibrationAnalyser _analyser;
    /// <summary>
    /// Tach controller stored by AttachTach; it stays null until then, and the binary loading path
    /// passes it to SignalHistory as it stands.
    /// </summary>
    private ITachController _tacoOut;
    private Popup _channelInfoPopup;
    private ChannelInfoForm _channelInfoForm;
    /// <summary>
    /// Multicast delegate built by AddSelectionChanged and RemoveSelectionChanged and raised from
    /// RevSyncCanBeEvaluatedChanged.
    /// </summary>
    private EventHandler<ConnectionEventArgs> _selectionChanged;
    /// <summary>
    /// Multicast delegate built by AddDisplayChanged and RemoveDisplayChanged and raised from
    /// RevSyncQuantityChanged.
    /// </summary>
    private Action<Boolean> _displayChanged;
    private IContainer components;
    /// <summary>
    /// Top pane of the master split container; most range, save and load calls in this class go to
    /// this panel.
    /// </summary>
    private FrequencyTrackerPanel _captureControlAndMiniAnalysisPanel;
    private AudioStyleControls _audioStyleControls;
    private TableLayoutPanel _mergedPanels;
    private SplitContainer _masterSplitContainer;
    private VibrationSignalPanel _topSplitPanel;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Settings, interface manager and controller come from the service provider, and
    /// GetRequiredService throws if any is missing, but the analyser is passed in directly.
    /// SetupFrequencyGraphs must run before the subscriptions below because it creates
    /// _audioStyleControls and _topSplitPanel, which they dereference. InitializeOtherProperties
    /// sets _interfaceManager and _analyser, which most of the handlers subscribed here use.
    /// </summary>
    public VibrationView(IServiceProvider serviceProvider,
                         Action<Func<CancellationToken, ISignalHistorySavable>> saveSignalHistoryJob,
                         VibrationAnalyser analyser) {
        var settings = serviceProvider.GetRequiredService<VibrationSettings>();
        InterfaceManager interfaceManager = serviceProvider.GetRequiredService<InterfaceManager>();
        VibrationController vibrationController = serviceProvider.GetRequiredService<VibrationController>();
        SetupFrequencyGraphs(saveSignalHistoryJob, interfaceManager, settings, vibrationController);

        _audioStyleControls.FastForwardButtonClicked += FastForwardButton_Clicked;
        _audioStyleControls.StartCaptureClick += StartNewCaptureButton_Click;
        _audioStyleControls.RoadSpeedButtonClick += RoadSpeedButton_Click;
        _audioStyleControls.ResetCaptureClick += ResetNewCaptureButton_Click;
        _audioStyleControls.ScrollMarkerBackClick += ScrollMarkerBackButton_OnClick;
        _audioStyleControls.PlaceMarkerClick += PlaceMarkerButton_OnClick;
        _topSplitPanel.AddPickedHandler(RevSyncCanBeEvaluatedChanged);
        InitializeOtherProperties(interfaceManager, analyser);
        _audioStyleControls.StopCaptureClick += StopNewCaptureButton_Click;
        _audioStyleControls.GearDownClick += ShiftDownButton_Click;
        _audioStyleControls.PlayBackwardsButtonClicked += ReversePlayButton_Clicked;
        _topSplitPanel.AddVisibilityHandler(RevSyncQuantityChanged);
        _audioStyleControls.ChannelInfoClick += ChannelInfoButton_Click;
        _audioStyleControls.StepForwardButtonClicked += StepForwardButton_OnClick;
        _audioStyleControls.GearUpClick += ShiftUpButton_Click;
        _audioStyleControls.RewindButtonClicked += RewindButton_OnClick;
        _audioStyleControls.StopPlaybackButtonClicked += StopPlaybackButton_Clicked;
        _audioStyleControls.PlayButtonClicked += PlayButton_Clicked;
        _audioStyleControls.ScrollMarkerForwardClick += ScrollMarkerForwardButton_OnClick;
        _audioStyleControls.StepBackwardButtonClicked += StepBackwardButton_OnClick;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Subscribers receive the signal panel's picked events, re-raised with this view as the
    /// sender.
    /// </summary>
    public void AddSelectionChanged(EventHandler<ConnectionEventArgs> handler) {
        _selectionChanged += handler;
    }

    public void RemoveSelectionChanged(EventHandler<ConnectionEventArgs> handler) {
        _selectionChanged -= handler;
    }

    /// <summary>
    /// Subscribers receive the signal panel's visibility flag unchanged.
    /// </summary>
    public void AddDisplayChanged(Action<Boolean> handler) {
        _displayChanged += handler;
    }

    public void RemoveDisplayChanged(Action<Boolean> handler) {
        _displayChanged -= handler;
    }

    /// <summary>
    /// The report is the tracker panel's active binding, so the result is null whenever that
    /// binding is null.
    /// </summary>
    public IPrintable? GetPrintableReport() {
        return _captureControlAndMiniAnalysisPanel.GetActiveBinding();
    }

    public VibrationSignalPanel GetPresenter() {
        return _topSplitPanel;
    }

    internal IPrintable? GetChannelInfoPrintable() {
        return _channelInfoForm;
    }

    /// <summary>
    /// Discards any existing frequency mask.
    /// </summary>
    public void DiscardFrequencyMasks() {
        // Applies to every FftLineGraph that ControlSearching finds under this view, so graphs
        // added later are covered without tracking them in a field.
        foreach (FftLineGraph frequencyView in ControlSearching.FindChildControlsOfType<FftLineGraph>(this)) {
            frequencyView.DiscardFrequencyMask();
        }
    }

    /// <summary>
    /// Removes user added harmonic markers from each graph.
    /// </summary>
    public void ResetAllMarkers() {
        foreach (FftLineGraph frequencyView in ControlSearching.FindChildControlsOfType<FftLineGraph>(this)) {
            frequencyView.ResetUserMarkers();
        }
    }

    /// <summary>
    /// Sets the number of automatic harmonic markers for each frequency graph control
    /// </summary>
    /// <param name="value">Number of harmonic markers</param>
    public void SetHarmonicMarkerCount(Int32 value) {
        foreach (FftLineGraph frequencyView in ControlSearching.FindChildControlsOfType<FftLineGraph>(this)) {
            frequencyView.HarmonicMarkerCount = value;
        }
    }

    /// <summary>
    /// Writes a tagged block: the signal display ranges signature, an Int32 zero, the acceleration
    /// range pair, the horizontal range pair, the tracker panel's own data and finally the current
    /// selection. Load's first case reads these back in the same order: zero histories,
    /// LoadAccelerationRange, LoadAccelRangeProperties, LoadObject, then
    /// ScrollToSavedScreenLocation.
    /// </summary>
    public void Save(BinaryWriter writer, Dictionary<String, Byte[]> metaframeByteData) {
        writer.Write(CoreConstants.SignalDisplayRangesFileSignature);
        // Load reads this Int32 as the saved range count, so a block written here makes the
        // history loop in LoadSignalDisplayAndStartPositionRange run zero times.
        writer.Write(0);

        RangeD? accelerationRange = _captureControlAndMiniAnalysisPanel.AccelerationRange;
        // A null acceleration range is stored as 0 and 0, so on loading it comes back as a
        // zero-width range rather than null.
        writer.Write(accelerationRange?.Low ?? 0);
        writer.Write(accelerationRange?.High ?? 0);

        RangeD horizontalRange = _captureControlAndMiniAnalysisPanel.HorizontalRange;
        writer.Write(horizontalRange.Low);
        writer.Write(horizontalRange.High);

        _captureControlAndMiniAnalysisPanel.Save(writer, metaframeByteData);
        SelectedTimeOrDurationChangedEventArgs.Save(writer, _interfaceManager.CurrentSelection);
    }

    /// <summary>
    /// Dispatches on the leading string token. Only the first two cases read acceleration ranges
    /// and a saved selection; the last two read only signal histories, the fourth in the older
    /// single-history form. An unknown token reinitialises the bindings and throws IOException, so
    /// the frequency limit below is left unchanged. The reader must be positioned exactly at the
    /// token, because every later read depends on the byte position.
    /// </summary>
    public void Load(BinaryReader reader, VibrationSettings settings, NvhFileVersion fileVersion, AppendedFileDataReader fileData) {
        String token = reader.ReadString();
        switch (token) {
            case CoreConstants.SignalDisplayRangesFileSignature: {
                LoadSignalDisplayAndStartPositionRange(reader, settings, true);
                LoadAccelerationRange(reader);
                LoadAccelRangeProperties(reader, fileVersion);
                _captureControlAndMiniAnalysisPanel.LoadObject(reader, fileData);
                ScrollToSavedScreenLocation(reader);
                break;
            }
            case CoreConstants.FrequencyDisplayRangesFileSignature: {
                LoadSignalDisplayAndStartPositionRange(reader, settings, true);
                LoadAccelerationRange(reader);
                LoadAccelRangeProperties(reader, fileVersion);
                _captureControlAndMiniAnalysisPanel.LoadSelection(reader);
                ScrollToSavedScreenLocation(reader);
                break;
            }
            case CoreConstants.SignalDisplayRangeFileSignature: {
                LoadSignalDisplayAndStartPositionRange(reader, settings, true);
                _captureControlAndMiniAnalysisPanel.ReinitialiseBindings();
                break;
            }
            case CoreConstants.FrequencyViewRangeFileSignature: {
                LoadSignalDisplayAndStartPositionRange(reader, settings, false);
                _captureControlAndMiniAnalysisPanel.ReinitialiseBindings();
                break;
            }
            default: {
                _captureControlAndMiniAnalysisPanel.ReinitialiseBindings();
                throw new IOException();
            }
        }
        // The explicit Int32 cast drops any fractional part, so a high bound of 2000.7 becomes a
        // limit of 2000.
        settings.FileLoadingBehavior.AnalyserFrequencyLimit = (Int32) _captureControlAndMiniAnalysisPanel.FrequencyRange.High;
    }

    /// <summary>
    /// The view is refreshed whether or not TryApplyRange succeeded; only its result is returned.
    /// </summary>
    public Boolean ProcessData(NumericRange<Double> frequencyRange, Single integrationTime,
                               Boolean highResolutionEnabled,
                               VibrationAnalyser.DataRequest dataRequest) {
        Boolean result = _captureControlAndMiniAnalysisPanel.TryApplyRange(frequencyRange, integrationTime, highResolutionEnabled,
                                                                           dataRequest);
        RefreshView();
        return result;
    }

    public void RefreshView() {
        _topSplitPanel.UpdateChannels();
    }

    public void UpdatePlaybackButtons(Boolean canPlayBackwards, Boolean canStep, Boolean canStepBack,
                                      Boolean loadFarEnough) {
        _audioStyleControls.UpdatePlaybackButtonEnabledState(canPlayBackwards, canStep, canStepBack, loadFarEnough);
    }

    /// <summary>
    /// Switches the over voltage indicator to the requested state.
    /// </summary>
    public void UpdateOverVoltage(ScopeChannelIndex? channel) {
        _audioStyleControls.UpdateOverVoltageIndicator(channel);
    }

    /// <summary>
    /// Public so AttachTach can subscribe it: each captured rpm updates both the button strip
    /// display and the signal panel's range.
    /// </summary>
    public void OnRpmCaptured(Object? sender, ValueCapturedEventArgs<Double> e) {
        _audioStyleControls.SetRpm(e.Data);
        _topSplitPanel.ApplyRpmRange(e.Data);
    }

    public void OnRoadSpeedCaptured(Object? sender, ValueCapturedEventArgs<VehicleSpeed> e) {
        _audioStyleControls.DisplayRoadSpeed(e.Data);
        _topSplitPanel.ApplyRoadSpeed(e.Data);
    }

    /// <summary>
    /// The gear is read from the sender, not from _tacoOut, and any sender that is not an
    /// ITachController is ignored.
    /// </summary>
    public void OnGearChanged(Object? o, EventArgs eventArgs) {
        if (o is not ITachController tacoOut) {
            return;
        }
        _audioStyleControls.UpdateGearDisplay(tacoOut.CurrentGear);
    }

    /// <summary>
    /// Generates the selected file data XML.
    /// </summary>
    /// <param name="xml">XML stream</param>
    /// <param name="destination">Way the data is being saved</param>
    public void WriteSettingsXml(XmlWriter xml, FileSavingDestination destination) {
        // Each range is written as two elements with the same tag, high first and then low;
        // ParseRange depends on that order when reading them back.
        xml.WriteStartElement("framegrabber");
        _captureControlAndMiniAnalysisPanel.SaveLayout(xml, destination);
        SaveSignalRange(xml, "PanelDisplayRange", _captureControlAndMiniAnalysisPanel.GetSelectedRange());
        SaveSignalRange(xml, "MicFrequencyRange", _captureControlAndMiniAnalysisPanel.HorizontalRange);
        xml.WriteEndElement();
    }

    /// <summary>
    /// Invariant culture keeps the decimal separator independent of the user's locale. A range of
    /// 20 to 5000 is written as a PanelDisplayRange element holding 5000 followed by one holding
    /// 20.
    /// </summary>
    private static void SaveSignalRange(XmlWriter writer, String tag, RangeD range) {
        writer.WriteElementString(tag, range.High.ToString(CultureInfo.InvariantCulture));
        writer.WriteElementString(tag, range.Low.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Ranges are read from a ScalarDisplayRange child or, failing that, a nested framegrabber
    /// child; if neither is found both ranges keep their current values. SelectSingleNode returns
    /// null for a missing Metaframe, and that null is passed to LoadLayout as it is.
    /// </summary>
    public void LoadXml(System.Xml.XmlNode framegrabberNode, LoadedXmlFileSource loadedXmlFileSource) {
        XmlNode? scalarRange = framegrabberNode.SelectSingleNode("ScalarDisplayRange") ?? framegrabberNode.SelectSingleNode("framegrabber");
        if (scalarRange != null) {
            // The current ranges are passed as fallbacks, so a missing or incomplete pair leaves
            // that range unchanged.
            _captureControlAndMiniAnalysisPanel.SetZoomRange(ParseRange(scalarRange, "PanelDisplayRange", _captureControlAndMiniAnalysisPanel.GetSelectedRange()));
            _captureControlAndMiniAnalysisPanel.HorizontalRange = ParseRange(scalarRange, "MicFrequencyRange", _captureControlAndMiniAnalysisPanel.HorizontalRange);
        }
        XmlNode? metaframeNode = framegrabberNode.SelectSingleNode("Metaframe");
        _captureControlAndMiniAnalysisPanel.LoadLayout(metaframeNode, loadedXmlFileSource);
    }

    /// <summary>Clears out any stored signals</summary>
    public void ClearAll() {
        // Resets the signal panel first, then the tracker's graphs, then its ranges.
        _topSplitPanel.ResetView();
        _captureControlAndMiniAnalysisPanel.ResetGraphs();
        _captureControlAndMiniAnalysisPanel.ClearRanges();
    }

    /// <summary>
    /// The same range becomes both the zoom range and the horizontal range.
    /// </summary>
    public void SetCurrentRange(RangeD range) {
        _captureControlAndMiniAnalysisPanel.SetZoomRange(range);
        _captureControlAndMiniAnalysisPanel.HorizontalRange = range;
    }

    public void NotifyFileName(String fileName) {
    }

    /// <summary>
    /// The same range is applied to both the frequency and the acceleration axis.
    /// </summary>
    public void SetDisplayRange(RangeD range) {
        _captureControlAndMiniAnalysisPanel.FrequencyRange = range;
        _captureControlAndMiniAnalysisPanel.AccelerationRange = range;
    }

    public void ResetSession() {
        // The acceleration unit is applied before the graphs are cleared.
        _captureControlAndMiniAnalysisPanel.ApplyAccelerationUnit();
        _captureControlAndMiniAnalysisPanel.ClearAllGraphs();
    }

    internal void SetPresenterScale(Double value) {
        _topSplitPanel.ClampScroll(value);
    }

    internal void ClearData() {
        _captureControlAndMiniAnalysisPanel.ResetGraphs();
    }

    /// <summary>
    /// Only the stored controller is unsubscribed later by DetachTach and Dispose, so a controller
    /// replaced by a second call to this method keeps its handlers.
    /// </summary>
    internal void AttachTach(ITachController tachController) {
        _tacoOut = tachController;
        _tacoOut.RpmCaptured += OnRpmCaptured;
        _tacoOut.RoadSpeedCaptured += OnRoadSpeedCaptured;
        _tacoOut.GearChanged += OnGearChanged;
    }

    /// <summary>
    /// The reference is kept after detaching, so Dispose removes the same handlers again; removing
    /// a delegate that is no longer in the invocation list does nothing.
    /// </summary>
    internal void DetachTach() {
        if (_tacoOut == null) {
            return;
        }
        _tacoOut.RpmCaptured -= OnRpmCaptured;
        _tacoOut.RoadSpeedCaptured -= OnRoadSpeedCaptured;
        _tacoOut.GearChanged -= OnGearChanged;
    }

    internal void ApplyUnits(UnitBase unit) {
        GetPresenter().ApplyUnit(unit);
    }

    internal void SetUnits(SIUnitBase firstUnit, SIUnitBase secondUnit) {
        _captureControlAndMiniAnalysisPanel.SetAxisUnits(firstUnit, secondUnit);
    }

    internal void OnTransmissionGearChanged(TransmissionGearType gearType) {
        // Gear buttons are locked for Automatic and CVT and unlocked for every other transmission
        // type.
        _audioStyleControls.SetGearControlsLocked((gearType == TransmissionGearType.Automatic) ||
                                                  (gearType == TransmissionGearType.CVT));
    }

    internal void SetCaptureState(Boolean enabled) {
        // The capture state changes only the road speed button's enabled state.
        _audioStyleControls.SetRoadSpeedEnabled(enabled);
    }

    private static RangeD ParseRange(XmlNode reader, String elementName, RangeD lastValue) {
        XmlNodeList? nodes = reader.SelectNodes(elementName);
        if ((nodes == null) || (nodes.Count != 2)) {
            return lastValue;
        }
        XmlNode? parsedLowFrequencyElement = nodes[1];
        XmlNode? parsedHighFrequencyElement = nodes[0];
        if ((parsedLowFrequencyElement == null) || (parsedHighFrequencyElement == null)) {
            return lastValue;
        }
        return new RangeD(Convert.ToDouble(parsedLowFrequencyElement.InnerText, CultureInfo.InvariantCulture),
                          Convert.ToDouble(parsedHighFrequencyElement.InnerText, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Repaints the whole view whenever the interface manager raises InvalidateUiRequested;
    /// subscribed in InitializeOtherProperties.
    /// </summary>
    private void _UiUpdateHandler(Object? sender, EventArgs eventArgs) {
        Refresh();
    }

    /// <summary>
    /// The tach and interface manager subscriptions are removed so those sources keep no handler
    /// that points at the disposed view. The popup and the channel info form are not added to
    /// components, so they are disposed explicitly.
    /// </summary>
    protected override void Dispose(Boolean disposing) {
        if (disposing) {
            if (_tacoOut != null) {
                Tracer.WriteInfo("9012");
                _tacoOut.RpmCaptured -= OnRpmCaptured;
                _tacoOut.RoadSpeedCaptured -= OnRoadSpeedCaptured;
                _tacoOut.GearChanged -= OnGearChanged;
            }
            _interfaceManager.InvalidateUiRequested -= _UiUpdateHandler;
            _channelInfoPopup?.Dispose();
            _channelInfoForm?.Dispose();
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout in designer style: a horizontal split container whose Panel1 holds the
    /// tracker panel, with the splitter at 191 pixels, and whose Panel2 holds a table with the
    /// signal panel in row 0 and the button strip in row 1. Layout is suspended on every container
    /// before any property is set and resumed only at the end, so no layout pass runs on a
    /// half-configured tree.
    /// </summary>
    private void SetupFrequencyGraphs(Action<Func<CancellationToken, ISignalHistorySavable>> saveSignalHistoryJob, InterfaceManager interfaceManager, VibrationSettings settings, VibrationController vibrationController) {
        components = new Container();
        _masterSplitContainer = new SplitContainer();
        _captureControlAndMiniAnalysisPanel = new FrequencyTrackerPanel(settings, vibrationController);
        _mergedPanels = new TableLayoutPanel();
        _audioStyleControls = new AudioStyleControls();
        _topSplitPanel = new VibrationSignalPanel(saveSignalHistoryJob, interfaceManager, settings, vibrationController);
        _mergedPanels.SuspendLayout();
        _masterSplitContainer.Panel1.SuspendLayout();
        _masterSplitContainer.Panel2.SuspendLayout();
        _masterSplitContainer.SuspendLayout();
        SuspendLayout();

        // 
        // tableLayoutPanel1
        // 
        _mergedPanels.ColumnCount = 1;
        _mergedPanels.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        _mergedPanels.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
        // Controls.Add takes the column first and the row second, so the button strip goes into
        // row 1 and the signal panel into row 0.
        _mergedPanels.Controls.Add(_audioStyleControls, 0, 1);
        _mergedPanels.Controls.Add(_topSplitPanel, 0, 0);
        _mergedPanels.Dock = DockStyle.Fill;
        _mergedPanels.Location = new Point(0, 0);
        _mergedPanels.Name = "tableLayoutPanel1";
        _mergedPanels.RowCount = 2;
        // Row 0, the signal panel, takes a percentage of the height, and row 1, the button strip,
        // is fixed at 170 pixels.
        _mergedPanels.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
        _mergedPanels.RowStyles.Add(new RowStyle(SizeType.Absolute, 170F));
        _mergedPanels.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        _mergedPanels.Size = new Size(116, 498);
        _mergedPanels.TabIndex = 2;

        // 
        // AudioStyleControls
        // 
        _audioStyleControls.Dock = DockStyle.Fill;
        _audioStyleControls.Location = new Point(6, 6);
        _audioStyleControls.Name = "AudioStyleControls";
        _audioStyleControls.Size = new Size(316, 158);
        _audioStyleControls.TabIndex = 1;

        // 
        // control2
        // 
        _topSplitPanel.Dock = DockStyle.Fill;
        _topSplitPanel.Location = new Point(6, 6);
        _topSplitPanel.Name = "control2";
        _topSplitPanel.Size = new Size(499, 271);
        _topSplitPanel.TabIndex = 32;

        // 
        // signalViewer1
        // 
        _captureControlAndMiniAnalysisPanel.BorderStyle = BorderStyle.FixedSingle;
        _captureControlAndMiniAnalysisPanel.Dock = DockStyle.Fill;
        _captureControlAndMiniAnalysisPanel.Location = new Point(0, 0);
        _captureControlAndMiniAnalysisPanel.Name = "signalViewer1";
        _captureControlAndMiniAnalysisPanel.Size = new Size(116, 191);
        _captureControlAndMiniAnalysisPanel.TabIndex = 0;

        // 
        // splitContainer1
        // 
        _masterSplitContainer.Dock = DockStyle.Fill;
        _masterSplitContainer.Location = new Point(0, 0);
        _masterSplitContainer.Name = "splitContainer1";
        _masterSplitContainer.Orientation = Orientation.Horizontal;
        _masterSplitContainer.Panel1.Controls.Add(_captureControlAndMiniAnalysisPanel);
        _masterSplitContainer.Panel2.Controls.Add(_mergedPanels);
        _masterSplitContainer.Size = new Size(116, 500);
        // 191 pixels matches the tracker panel's designed height in Panel1.
        _masterSplitContainer.SplitterDistance = 191;
        _masterSplitContainer.TabIndex = 6;

        // 
        // RecordAndAnalyzeControls
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_masterSplitContainer);
        Name = "RecordAndAnalyzeControls";
        Size = new Size(501, 500);

        // Layout resumes from the innermost containers outward; false skips an immediate layout
        // pass, leaving the final ResumeLayout on this control to trigger layout.
        _mergedPanels.ResumeLayout(false);
        _masterSplitContainer.Panel1.ResumeLayout(false);
        _masterSplitContainer.Panel2.ResumeLayout(false);
        _masterSplitContainer.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>
    /// Must run after SetupFrequencyGraphs, because it calls into _topSplitPanel and the tracker
    /// panel. The channel info form is wrapped in a popup that ChannelInfoButton_Click later sizes
    /// and shows.
    /// </summary>
    private void InitializeOtherProperties(InterfaceManager interfaceManager, VibrationAnalyser analyser) {
        _interfaceManager = interfaceManager;
        _channelInfoForm = new ChannelInfoForm(_interfaceManager);
        _channelInfoPopup = new Popup(_channelInfoForm, false);
        _analyser = analyser;
        _topSplitPanel.SetTitleProvider(_analyser.GetLastDirectory);
        _captureControlAndMiniAnalysisPanel.SetInterfaceManager(interfaceManager);
        _captureControlAndMiniAnalysisPanel.BindAnalyserEvents(analyser);
        _interfaceManager.InvalidateUiRequested += _UiUpdateHandler;
    }

    private void PlaceMarkerButton_OnClick(Object? sender, EventArgs e) {
        _interfaceManager.PlaceSignalMark();
    }

    private void PlayButton_Clicked(Object? sender, EventArgs e) {
        Tracer.WriteInfo("1502");
        _interfaceManager.ThreadedPlayForward();
    }

    private void ReversePlayButton_Clicked(Object? sender, EventArgs e) {
        Tracer.WriteInfo("1504");
        _interfaceManager.ThreadedPlayBackwards();
    }

    /// <summary>
    /// If the user declines the confirmation, nothing changes. Otherwise capture stops, data
    /// clearing is requested, the virtual scope is disconnected and markers are reset, in that
    /// order.
    /// </summary>
    private void ResetNewCaptureButton_Click(Object? sender, EventArgs e) {
        if (!_analyser.ConfirmResettingCaptureWithUser()) {
            return;
        }
        _analyser.Stop(false);
        _analyser.ClearingDataRequired(this, EventArgs.Empty);
        _analyser.DisconnectVirtualScope();
        ResetAllMarkers();
    }

    /// <summary>
    /// The delegate is copied to a local before the null check so a handler removed between the
    /// check and the call cannot cause a null dereference; the event is re-raised with this view as
    /// the sender.
    /// </summary>
    private void RevSyncCanBeEvaluatedChanged(Object? sender, ConnectionEventArgs e) {
        EventHandler<ConnectionEventArgs>? handler = _selectionChanged;
        if (handler == null) {
            return;
        }
        handler(this, e);
    }

    private void RoadSpeedButton_Click(Object? sender, EventArgs e) {
        ToggleRoadSpeedUnits();
    }

    /// <summary>
    /// Toggles the shared road speed unit option: mph becomes kph, and any other value, null
    /// included, becomes mph. The zero-valued speed only carries the unit. Because the option is
    /// global, later binary loads in LoadSignalDisplayAndStartPositionRange read the new unit.
    /// </summary>
    private void ToggleRoadSpeedUnits() {
        Option roadSpeedOption = SimpleIoC.Current.Resolve<ICommonOptions>().Option(MelnoZa.Common.Options.OptionConstants.MeasuredValues.RoadSpeedUnit);
        RoadSpeedBase roadSpeed = roadSpeedOption.Value is RoadSpeedMph
                                      ? new RoadSpeedKph(0.0)
                                      : new RoadSpeedMph(0.0);
        roadSpeedOption.Value = roadSpeed;
        _audioStyleControls.UpdateDisplayedRoadSpeedUnits(((Unit) roadSpeed).Base);
    }

    /// <summary>
    /// Acts only for a ToolStripButton sender that has a parent strip. The popup opens at x equal
    /// to the parent's Right minus the form width and y equal to the parent's Top minus the form
    /// height; with Right 800, Top 400 and a 300 by 200 form, that is (500, 200).
    /// </summary>
    private void ChannelInfoButton_Click(Object? sender, EventArgs e) {
        if (sender is not ToolStripButton toolStripButton) {
            return;
        }
        Control? parent = toolStripButton.GetCurrentParent();
        if (parent == null) {
            return;
        }
        _channelInfoPopup.Size = _channelInfoForm.Size;
        // Channel items are synced and redrawn before showing, so the popup reflects the current
        // channels.
        _channelInfoForm.SyncChannelItems();
        _channelInfoForm.Refresh();
        _channelInfoPopup.Show(parent, parent.Right - _channelInfoForm.Width,
                               parent.Top - _channelInfoForm.Height, ToolStripDropDownDirection.AboveRight);
    }

    private void RevSyncQuantityChanged(Boolean hasData) {
        Action<Boolean>? handler = _displayChanged;
        if (handler == null) {
            return;
        }
        handler(hasData);
    }

    private void ShiftDownButton_Click(Object? sender, EventArgs e) {
        VibrationAnalyser analyser = _analyser;
        // Moves one gear down through the analyser's CurrentGear setter; this method applies no
        // bounds of its own.
        analyser.CurrentGear = analyser.CurrentGear - 1;
    }

    private void ShiftUpButton_Click(Object? sender, EventArgs e) {
        VibrationAnalyser analyser = _analyser;
        // Moves one gear up through the analyser's CurrentGear setter; this method applies no
        // bounds of its own.
        analyser.CurrentGear = analyser.CurrentGear + 1;
    }

    private void StartNewCaptureButton_Click(Object? sender, EventArgs e) {
        _analyser.StartCapture();
    }

    private void StepBackwardButton_OnClick(Object? sender, EventArgs e) {
        // Seeks one step backward; the step forward handler below passes +1.
        _interfaceManager.SeekData(-1);
    }

    private void StepForwardButton_OnClick(Object? sender, EventArgs e) {
        _interfaceManager.SeekData(1);
    }

    private void StopNewCaptureButton_Click(Object? sender, EventArgs e) {
        // Passes true, while the reset handler stops the analyser with false.
        _analyser.Stop(true);
    }

    private void FastForwardButton_Clicked(Object? sender, EventArgs e) {
        Tracer.WriteInfo("1507");
        _interfaceManager.FastForward();
    }

    private void ScrollMarkerBackButton_OnClick(Object? sender, EventArgs e) {
        // An ArgumentOutOfRangeException from StepBack is caught and ignored, so the click raises
        // no error.
        try {
            Tracer.WriteInfo("1508");
            _topSplitPanel.StepBack();
        }
        catch (ArgumentOutOfRangeException) {
        }
    }

    private void ScrollMarkerForwardButton_OnClick(Object? sender, EventArgs e) {
        // An ArgumentOutOfRangeException from StepForward is caught and ignored, as in the
        // backward handler.
        try {
            Tracer.WriteInfo("1506");
            _topSplitPanel.StepForward();
        }
        catch (ArgumentOutOfRangeException) {
        }
    }

    /// <summary>
    /// Scroll back to the beginning of the data.
    /// </summary>
    private void RewindButton_OnClick(Object? sender, EventArgs e) {
        Tracer.WriteInfo("1501");
        _interfaceManager.RewindPlayback();
    }

    private void StopPlaybackButton_Clicked(Object? sender, EventArgs e) {
        Tracer.WriteInfo("1503");
        _interfaceManager.Stop(false);
    }

    /// <summary>
    /// Always consumes the saved selection from the stream, even when no signal is loaded. With a
    /// saved Time of 2 and Duration of 3 the range is 2 to 5: if the first signal covers 0 to 10
    /// the view scrolls there, and if it covers only 0 to 4, or no selection was saved, playback
    /// fast-forwards to the end.
    /// </summary>
    private void ScrollToSavedScreenLocation(BinaryReader reader) {
        SelectedTimeOrDurationChangedEventArgs? signalLocation = SelectedTimeOrDurationChangedEventArgs.Load(reader);
        RangeD? savedDataRange = null;
        if (signalLocation != null) {
            savedDataRange = new RangeD(signalLocation.Time, signalLocation.Time + signalLocation.Duration);
        }
        // Takes the first aggregated entry that has a non-null signal; later signals play no part
        // in the range check.
        var firstSignal = _interfaceManager.SignalHistory.AggregatedSignals.WhereNotNull().Select(static aggregated => aggregated.Signal).WhereNotNull().FirstOrDefault();
        if (firstSignal == null) {
            return;
        }
        if ((savedDataRange == null) || !firstSignal.RangeX.Includes(savedDataRange)) {
            //Jump to end
            _interfaceManager.FastForward();
            return;
        }
        if (signalLocation != null) {
            _interfaceManager.ScrollData(signalLocation.Time, signalLocation.Duration);
        }
    }

    /// <summary>Attempts to load a displayed range from a binary destination.</summary>
    /// <param name="reader">Data source.</param>
    private void LoadSignalDisplayAndStartPositionRange(BinaryReader reader, VibrationSettings settings, Boolean isBinaryVersion2OrLater) {
        var currentUnit = (Unit?) SimpleIoC.Current.Resolve<ICommonOptions>().Option(MelnoZa.Common.Options.OptionConstants.MeasuredValues.RoadSpeedUnit).Value;
        UnitBase currentUnits = currentUnit?.Base ?? RoadSpeedUnits.Kph;
        if (isBinaryVersion2OrLater) {
            Int32 savedRangesCount = reader.ReadInt32();
            for (Int32 savedRangeIndex = 0; savedRangeIndex < savedRangesCount; savedRangeIndex++) {
                SignalHistory.LoadV2(reader, settings, _tacoOut, currentUnits);
            }
        }
        else {
            SignalHistory.Load(reader, settings, _tacoOut, currentUnits);
        }
    }

    /// <summary>
    /// Reads low and then high, matching the acceleration pair that Save writes first.
    /// </summary>
    private void LoadAccelerationRange(BinaryReader reader) {
        Double low = reader.ReadDouble();
        Double high = reader.ReadDouble();
        _captureControlAndMiniAnalysisPanel.AccelerationRange = new RangeD(low, high);
    }

    /// <summary>
    /// Reads nothing when the file version cannot hold this pair, which keeps the reader aligned
    /// for the calls that follow. When display ranges come from XML, the two doubles are read only
    /// to advance the stream and are then discarded. A negative bound reinitialises the bindings
    /// instead; for example, 0 and 12000 give a range of 0 to 12000, while -1 and 500 reinitialise.
    /// </summary>
    private void LoadAccelRangeProperties(BinaryReader reader, NvhFileVersion fileVersion) {
        if (!fileVersion.CanReadAccelerometerBinaryRange) {
            return;
        }
        Double minAccelRange = reader.ReadDouble();
        Double maxAccelRange = reader.ReadDouble();
        if (fileVersion.DisplayRangesAddedToXml) {
            return;
        }
        if ((minAccelRange < 0) || (maxAccelRange < 0)) {
            _captureControlAndMiniAnalysisPanel.ReinitialiseBindings();
            return;
        }
        // Applies the pair as both the zoom range and the horizontal range; this is the horizontal
        // range pair that Save writes second.
        SetCurrentRange(new RangeD(minAccelRange, maxAccelRange));
    }

    #endregion Methods
}
