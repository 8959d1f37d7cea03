/*
 * Runs a cylinder-balance test as a plug-in control: it captures a battery or crank-sensor signal
 * (or both), analyzes each capture per cylinder, and shows the accumulated results as a bar graph,
 * with an optional signal view above it. Data flows from the capture controller callbacks or the
 * polling timer into the signal fields, then through Analyze and UpdateResults into the tracker,
 * and UpdateBarGraph redraws from the tracker. The constructor builds the controls and options
 * form, loads persisted settings and creates the wizard, in that order. ActiveScope can only be
 * assigned after that, because its setter calls the wizard. The same signal, result and tracker
 * fields back binary save and load and the playback thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using QuavoRix;

using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;

using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;

using BrivaVik.Controls;
using BrivaVik.Signals;
using BrivaVik.Units;
using BrivaVik.Ranges;

using CylinderBalance.Properties;

namespace CylinderBalance
{
    /// <summary>
    /// A single control that holds the capture, analysis, display and persistence logic for the
    /// cylinder-balance test, exposed to the host through the base plug-in overrides.
    /// </summary>
    public sealed class CylinderBalance : HellCatPlugIn
    {
        /// <summary>
        /// Capture state of the plug-in. StartCapture sets Power and CancelCapture sets Idle; the
        /// Start button, options menu and probe-change handler branch on it.
        /// </summary>
        public enum Modes
        {
            Idle,
            Power
        }

        /// <summary>
        /// Chooses which captured channels are analyzed. It also fixes how the incoming signal
        /// array is indexed: with Both, index 0 is battery and index 1 is crank sensor; otherwise
        /// index 0 is the selected input.
        /// </summary>
        enum AnalyzeSignal
        {
            BatteryAcRipple,
            CrankSensor,
            Both
        }

        /// <summary>
        /// Page selected for the signal view. The constructor hides every slot menu item except
        /// Slot2, Slot3 and Slot8, and UpdateSignalView draws content only for those three.
        /// </summary>
        private enum TriggerChoice
        {
            Slot0,
            Slot1,
            Slot2,
            Slot3,
            Slot4,
            Slot5,
            Slot6,
            Slot7,
            Slot8,
            Slot9
        }

        /// <summary>
        /// Path delimiter used to split the file name of a FileNotFoundException into folder parts
        /// in ApplyOptions.
        /// </summary>
        private static readonly string[] separator = new string[1] { @"\" };

        /// <summary>
        /// Configures the converter for streaming capture and is shared with the wizard, so the
        /// settings it applies stay in effect after the wizard closes.
        /// </summary>
        private readonly ConverterController converterController;
        private readonly CaptureController captureController;        
        /// <summary>
        /// Keeps the capture controller started. ActiveScope starts it, and StartCapture restarts
        /// it if it is not running.
        /// </summary>
        private readonly CaptureControllerStart captureControllerStart;        
        /// <summary>
        /// Serializes changes to the worker run flag and the starting of the playback thread
        /// between the UI thread and StopWorker.
        /// </summary>
        private readonly System.Threading.Lock locker;        

        /// <summary>
        /// Remembers per-cylinder extremes of the average across updates so the bar graph can draw
        /// min/max ranges. It is cleared when the tracker is reset or a new capture starts.
        /// </summary>
        private readonly MinMaxRecorder minMaxRecorder;	    

        private readonly Version version;
        private OptionsForm optionsForm;
        /// <summary>
        /// Optional extra channel passed to the analyzer with the main input. Crank-sensor captures
        /// fill it from the second signal, battery-only captures clear it, and it is saved and
        /// loaded as the third signal.
        /// </summary>
        private SignalS signal;
        private SignalS signalBattery;
        private SignalS signalCrankSensor;

        /// <summary>
        /// One analyzer per input type, both sized to the current cylinder count. CreateAnalyzers
        /// recreates them whenever the tracker is reset, so a change of cylinder count reaches
        /// them.
        /// </summary>
        private CylinderBalanceAnalyzer analyzerBattery;
        private CylinderBalanceAnalyzer analyzerCrankSensor;

        /// <summary>
        /// Progress dialog shown modally while capturing. It is volatile because capture callbacks
        /// read it off the UI thread while CancelCapture and the timer tick set it to null.
        /// </summary>
        private volatile IndicatorForm indicatorForm;
        /// <summary>
        /// Set when a capture has been analyzed, and persisted with its UTC timestamp in
        /// SaveCommon.
        /// </summary>
        private bool captured;
        private DateTime capturedTime;
        private Modes mode;
        /// <summary>
        /// Start time of the current capture. Progress is the elapsed seconds since this value
        /// divided by captureTime.
        /// </summary>
        private DateTime lastUpdate;
        private IConverter scope;
        private AnalyzeSignal analyzeSignal;
        private TriggerTypes triggerType;
        /// <summary>
        /// Length of the capture in seconds. It is passed to the capture controller and converter
        /// when each capture starts, and persisted in the settings file.
        /// </summary>
        private double captureTime;
        private bool displayVariation;
        private bool signalViewVisible;
        private bool displayMisfire;
        private bool displayMinMax;
        private bool showWizardOnStart;
        private CylinderBalanceWizard wizard;
        private bool useIndicatorForm;
        /// <summary>
        /// Cleared by StopWorker to ask the playback loop to exit. The loop reads it once per
        /// iteration, after its sleep.
        /// </summary>
        private volatile bool worker_RunWorker;
        private System.Threading.Thread updateThread;
        private bool extendedRange;
        /// <summary>
        /// Accumulates analysis results per cylinder across captures. The bar graph, print
        /// document, clipboard check and binary save all read it, and ResetTracker replaces it.
        /// </summary>
        private CylinderBalanceTracker tracker;
        private TriggerChoice triggerChoice;
        /// <summary>
        /// When true, ApplyOptions returns after resetting the tracker and skips the layout change
        /// and re-analysis of stored signals.
        /// </summary>
        private bool analysisSuspended;
        private bool ignoreWarnings;
        /// <summary>
        /// Set by Abort so shutdown runs once and the wizard cannot be shown afterwards.
        /// </summary>
        private bool reset;
        private bool deviceConnected;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerUpdateGraphBar;
        private BrivaVik.Controls.SignalView signalView;
        private MelnoZa.Common.BarGraphView barGraphView;
        private SplitContainer splitContainer;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem resetZoomToolStripMenuItem;
        private ToolStripMenuItem signalViewToolStripMenuItem;
        private ToolStripMenuItem slot2ToolStripMenuItem;
        private ToolStripMenuItem slot3ToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem enableDisplayVariationToolStripMenuItem;
        private ToolStripMenuItem enableMisfireToolStripMenuItem;
        private ToolStripMenuItem enableSignalViewToolStripMenuItem;
        private ToolStripMenuItem slot0ToolStripMenuItem;
        private ToolStripMenuItem slot1ToolStripMenuItem;
        private ToolStripMenuItem slot4ToolStripMenuItem;
        private ToolStripMenuItem slot5ToolStripMenuItem;
        private ToolStripMenuItem slot7ToolStripMenuItem;
        private ToolStripMenuItem slot6ToolStripMenuItem;
        private CylinderSelector cylinderSelector;
        private System.Windows.Forms.Timer timerUpdateGraphSignal;
        private ToolStripMenuItem slot8ToolStripMenuItem;
        private ToolStripMenuItem enableMinMaxToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanel1;
        private ToolStripMenuItem slot9ToolStripMenuItem;
        /// <summary>
        /// Most recent raw analyzer outputs, kept so the signal view can be redrawn, for example on
        /// a page change or zoom reset, without reanalyzing. The battery result takes precedence
        /// when both exist.
        /// </summary>
        private CylinderBalanceAnalyzeResult analysisResult_Battery;
        private CylinderBalanceAnalyzeResult analysisResult_CrankSensor;

        #region Constructor
        /// <summary>
        /// Builds the controls first, because later steps configure them. The options form is
        /// created before LoadSettings because LoadSettings writes into its options. The wizard is
        /// created last; ActiveScope needs it.
        /// </summary>
        internal CylinderBalance(CylinderBalancePlugInDescriptor descriptor, Property<IConverter> theActiveScope) :
            base(descriptor, theActiveScope)
        {            
            converterController = new ConverterController();
            
            locker = new System.Threading.Lock();
            minMaxRecorder = new MinMaxRecorder();
            
            version = new Version(3, 1);
            capturedTime = DateTime.Today;
            // The same table value is restored by LoadDefaultSettings, so a fresh instance and a
            // reset both start with the same capture length.
            captureTime = ConstantTables.GetDouble(0);
            showWizardOnStart = true;
            extendedRange = true;
            triggerChoice = TriggerChoice.Slot2;

            InitializeComponent();

            InitializeAllowedIntelligentProbes();
            // Captures started later take their length from captureTime at that moment;
            // StartCapture copies the field again before each capture.
            this.captureController = new CaptureController(captureTime);
            this.captureControllerStart = new CaptureControllerStart(this.captureController);
            this.DoubleBuffered = true;

            // A fixed splitter at distance zero collapses the signal-view panel, so only the bar
            // graph shows until the user enables the signal view.
            splitContainer.IsSplitterFixed = true;
            splitContainer.SplitterDistance = 0;

            barGraphView.ValuesVisible = true;
            barGraphView.AccelUnit = new FormattedUnitBase(StaticUnits.Percentage, StringResources.LookupString(25874));
            barGraphView.LabelY.Visible = false;
            barGraphView.LabelX.Visible = false;
            barGraphView.Title.Text = Resources.ResourceText120();
            barGraphView.CounterLegendTest.Text = Resources.ResourceText45();

            signalView.Title.Text = Resources.ResourceText11();
            signalView.LabelY.Visible = false;
            signalView.LabelX.Text = Resources.ResourceText35();
            signalView.MouseZooming = ScrollBars.Horizontal;
            this.signalView.MouseInteractable = true;
            this.signalView.ChannelCount = 8;
            signalView.AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
            signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleLeft);

            // Leaves Slot2, Slot3 and Slot8 as the visible signal-view pages; these are the only
            // choices UpdateSignalView renders.
            slot0ToolStripMenuItem.Visible = false;
            slot1ToolStripMenuItem.Visible = false;
            slot4ToolStripMenuItem.Visible = false;
            slot5ToolStripMenuItem.Visible = false;
            slot7ToolStripMenuItem.Visible = false;
            slot6ToolStripMenuItem.Visible = false;
            slot9ToolStripMenuItem.Visible = false;
            triggerChoice = TriggerChoice.Slot2;

            UpdateSlotChecks();
            CreateOptionsForm();

            Menu = new ToolStripMenuItem(Resources.ResourceText23(), null, menuOptions_Click);
            this.cylinderSelector.OnOptionChangeEvent += new CylinderSelector.OnOptionChangeDelegate(this.CylinderSelector_OnOptionChangeEvent);
            this.cylinderSelector.StartClicked += new CylinderSelector.OnOptionChangeDelegate(this.CylinderSelector_StartClicked);
            this.cylinderSelector.Refresh();

            // Resets the tracker and layout for the cylinder count set in InitializeComponent,
            // before LoadSettings may change it and apply again.
            ApplyOptions();
            CreateAnalyzers();

            cylinderSelector.ButtonStartStopUpdate(mode, scope);
            cylinderSelector.SetPlayButtonVisibility = false;

            cylinderSelector.LabelBatteryResultClick += new EventHandler(cylinderSelector_LabelBatteryResultClick);
            // Registers both result paths: streaming callbacks only analyze, while the block-mode
            // callback also ends the capture.
            this.captureController.SetStreamingSignalHistoryUpdateCallBack(this.CaptureController_StreamingDataCaptureComplete);

            captureController.SetSignalHistoryUpdateCallBack(this.CaptureController_DataCaptureComplete);   
            this.cylinderSelector.FiringOrder.FiringOrderChanged += new EventHandler(cylinderSelector_FiringOrderChanged);

            this.captureController.BlockModeUpdateEvent += new EventHandler(captureController_BlockModeUpdateEvent);
            this.captureController.BufferingComplete += new EventHandler(captureController_BufferingComplete);

            // The controller's disconnect event shares the handler used for the converter's own
            // Disconnected event. That handler tolerates scope already being null.
            this.captureController.DeviceDisconnected += new EventHandler(scope_Disconnected);
            this.cylinderSelector.SetupButtonClicked += new EventHandler(cylinderSelector_SetUpButtonClicked);

            cylinderSelector.PlayBackClick += new EventHandler(CylinderBalance_PlayButtonClick);
            // Reads persisted settings. Its finally block applies options again, so the loaded
            // cylinder count and trigger type reach the tracker and firing-order control.
            this.LoadSettings();

            CreateWizard();
        }

        #endregion

        public override Control Control
        {
            get { return this; }
        }

        public override bool ActiveScopePropertySupported
        {
            get
            {
                return true;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public override IConverter ActiveScope
        {
            // Only a non-null converter is taken. It is wired into both controllers and the
            // wizard, and the capture starter is started with it, so a capture can begin right
            // away.
            set
            {
                if (value != null)
                {
                    scope = value;
                    scope.Disconnected += new EventHandler(scope_Disconnected);
                    cylinderSelector.ButtonStartStopUpdate(mode, scope);
                    converterController.SetConverter(scope);
                    captureController.Converter = scope;
                    captureControllerStart.Start();
                    captureController.UpdateInterval = ConstantTables.GetInt(7);
                    wizard.ApplyConverter(scope);
                    DeviceConnected = true;
                }
            }
        }

        public override bool PrintingSupported
        {
            get { return true; }
        }

        public override bool HasCapturedData
        {
            // Captured data means the tracker has produced results; printing and copying depend on
            // the same test.
            get { return tracker.GetResults() != null; }
        }

        public override HellCatPrintDocument PrintDocument
        {
            get
            {
                // With no tracker results there is nothing to report, so the host receives null in
                // place of a document.
                if (!HasCapturedData)
                {
                    return null;
                }
                return new BalanceReportPrintDocument(tracker, barGraphView);
            }
        }

        public override bool CopyToClipboardSupported
        {
            get { return true; }
        }

        public override bool HasCopyData
        {
            get
            {
                return HasCapturedData;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool DeviceConnected
        {
            get { return deviceConnected; }
            private set { deviceConnected = value; }
        }

        public override bool LoadAndSaveSupported
        {
            get
            {
                return true;
            }
        }
        #region CylinderBalance Methods

        /// <summary>
        /// Shutdown path, guarded by reset so repeated calls do nothing. It stops capture and
        /// playback before saving settings, so the saved values are final.
        /// </summary>
        public override void Abort()
        {
            if (reset == true)
            {
                return;
            }

            CancelCapture();
            StopWorker();
            SaveSettings();

            if (null != wizard)
            {
                wizard.Close();
            }
            reset = true;
        }

        public override void CopyToClipboard()
        {
            // Renders only the bar graph at its current on-screen size and puts that image on the
            // clipboard; the signal view is not included.
            using (Bitmap bitmap = new Bitmap(barGraphView.Size.Width, barGraphView.Size.Height))
            {
                barGraphView.DrawToBitmap(bitmap, new System.Drawing.Rectangle(new Point(0, 0), bitmap.Size));
                Clipboard.SetImage(bitmap);
            }
        }

        public override void PostSetUpFinalize()
        {
            // The wizard appears automatically only when the show-on-start option is set. The
            // options dialog or the settings file can turn this off.
            if (showWizardOnStart == false)
            {
                return;
            }
            Tracer.WriteInfo(StringResources.LookupString(26494), "", true, false,
                             StringResources.LookupString(26439), StringResources.LookupString(26405), ConstantTables.GetInt(8));
            ShowWizard();
        }
        #endregion
        #region SaveBinaryFile

        /// <summary>
        /// Writes the plug-in name and version major/minor, then the settings block and tracker.
        /// The capture is cancelled first so the signals and tracker do not change while being
        /// written.
        /// </summary>
        public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter, Dictionary<string, byte[]> filesToEmbed)
        {
            CancelCapture();
            binaryWriter.Write(Descriptor.Name);
            binaryWriter.Write(version.Major);
            binaryWriter.Write(version.Minor);
            SaveData(binaryWriter);
            return SavePdDataFileResult.Successful;
        }

        #endregion
        #region LoadBinaryFile

        /// <summary>
        /// Reads in the order that SaveToBinaryWriter writes: name (skipped), version, common
        /// block, time-signal loop, settings block, tracker. The bar graph is then redrawn from the
        /// loaded tracker.
        /// </summary>
        public override void LoadFromBinaryReader(BinaryReader binaryReader, Version fileVersion, AppendedFileDataReader appendedFileDataReader, string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            CancelCapture();
            binaryReader.ReadString();
            // The version stored in the data, not the file version argument, decides which
            // optional fields LoadCommon and the tracker read.
            Version dataVersion = new Version(binaryReader.ReadInt32(), binaryReader.ReadInt32());
            LoadCommon(binaryReader, dataVersion);
            LoadTimeSignalLoop(binaryReader);
            LoadSettingsBlock(binaryReader);
            LoadResults(binaryReader, dataVersion);
            UpdateBarGraph();
        }

        #endregion

        /// <summary>
        /// Reacts only while a capture runs. Cancelling is marshalled to the UI thread because
        /// probe status changes can arrive on another thread.
        /// </summary>
        public override void StopCollectingAsConnectedProbesHaveChanged()
        {
            if (mode == Modes.Idle)
            {
                return;
            }
            Control.Invoke(new MethodInvoker(CancelCapture));
            ProbeChangeDuringCaptureHandling.IntelligentProbeStatusChangedDuringDataCollection = true;
        }

        protected override void OnOptionsChange(EventArgs args)
        {
            // Takes the cylinder count from the shared options when that option exists.
            // ApplyOptions then writes the selector's count back to the shared options and resets
            // the tracker.
            ICommonOptions options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null && options.Contains(StringResources.LookupString(26321)))
            {
                cylinderSelector.SetCylinder((int)options.Option(StringResources.LookupString(26321)).Value);
            }
            ApplyOptions();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.Refresh();
        }

        /// <summary>
        /// Maps a cylinder's average to a bar colour, checking thresholds from highest to lowest so
        /// the first one exceeded wins; anything at or below the last threshold is red.
        /// </summary>
        private static Color GetAverageColor(double value)
        {
            if (value > ConstantTables.GetDouble(2))
            {
                return Color.DarkGreen;
            }
            if (value > ConstantTables.GetDouble(3))
            {
                return Color.Green;
            }
            if (value > ConstantTables.GetDouble(4))
            {
                return Color.Yellow;
            }
            return Color.Red;
        }

        /// <summary>
        /// Same descending-threshold scheme for the misfire factor. Values above the first
        /// threshold are dark red and the rest fall through to orange.
        /// </summary>
        private static Color GetMisfireColor(double value)
        {
            if (value > ConstantTables.GetDouble(5))
            {
                return Color.DarkRed;
            }
            if (value > ConstantTables.GetDouble(6))
            {
                return Color.Red;
            }
            if (value > ConstantTables.GetDouble(7))
            {
                return Color.OrangeRed;
            }
            return Color.Orange;
        }

        /// <summary>
        /// Converts a stored integer to a trigger type only when it equals a defined enum value;
        /// any unknown number becomes the default trigger type. The argument must be a boxed int,
        /// because the cast unboxes it.
        /// </summary>
        private static TriggerTypes ToTriggerType(object value)
        {
            foreach (TriggerTypes triggerTypeValue in Enum.GetValues<TriggerTypes>())
            {
                if ((int)value == (int)triggerTypeValue)
                {
                    return (TriggerTypes)value;
                }
            }
            return default(TriggerTypes);
        }

        private void InitializeAllowedIntelligentProbes()
        {
            // Every channel starts with no probe list; the calls below then open channels B
            // through H to any probe, and these calls do not change channel A.
            IEnumerable<VelbebexConnectProbe> noProbes = null;
            AllowedIntelligentProbes = new AllowedIntelligentProbes(noProbes, noProbes, noProbes, noProbes, noProbes, noProbes, noProbes, noProbes);
            AllowedIntelligentProbes.AllowAnyProbeOnChannelB();
            AllowedIntelligentProbes.AllowAnyProbeOnChannelC();
            AllowedIntelligentProbes.AllowAnyProbeOnChannelD();
            AllowedIntelligentProbes.AllowAnyProbeOnChannelE();
            AllowedIntelligentProbes.AllowAnyProbeOnChannelF();
            AllowedIntelligentProbes.AllowAnyProbeOnChannelG();
            AllowedIntelligentProbes.AllowAnyProbeOnChannelH();
        }

        /// <summary>
        /// Detaches from the converter before dropping it, cancels the capture on the UI thread,
        /// and marks the device as disconnected.
        /// </summary>
        private void scope_Disconnected(object sender, EventArgs e)
        {
            if (scope != null)
            {
                scope.Disconnected -= new EventHandler(scope_Disconnected);
            }
            Control.Invoke(new MethodInvoker(CancelCapture));
            DeviceConnected = false;
            scope = null;
        }

        private void cylinderSelector_FiringOrderChanged(object sender, EventArgs e)
        {
            // Refreshes the selector's cylinder-count buttons to match the new firing order.
            cylinderSelector.ButtonCylCntUpdate();
        }

        #region CaptuererControllerUpdateCallbackMethods
        /// <summary>
        /// to accept signal from capture controller
        /// when streaming enabled is false
        /// </summary>
        /// <param name="signals"></param>
        private void CaptureController_DataCaptureComplete(Signal[] signals)
        {
            // Block-mode capture delivers one complete set. It is analyzed exactly like a
            // streaming update, and then the capture is ended on the UI thread.
            CaptureController_StreamingDataCaptureComplete(signals);

            Control.Invoke(new MethodInvoker(CancelCapture));
        }   

        /// <summary>
        /// To accept signal from the capture controller
        /// when streaming enabled is true
        /// </summary>
        /// <param name="signals"></param>
        private void CaptureController_StreamingDataCaptureComplete(Signal[] signals)
        {
            // Both inputs are cleared first so a channel that is not part of the current mode
            // cannot keep data from an earlier capture.
            signalCrankSensor = null;
            signalBattery = null;

            if (analyzeSignal == AnalyzeSignal.Both)
            {
                // Both mode expects at least two signals, battery first and crank sensor second.
                signalBattery = SignalS.Convert(signals[0]);
                signalCrankSensor = SignalS.Convert(signals[1]);
            }
            else if (analyzeSignal == AnalyzeSignal.CrankSensor)
            {
                signalCrankSensor = SignalS.Convert(signals[0]);
                // A second signal in crank-sensor mode becomes the analyzer's extra channel;
                // without one, the extra channel is cleared.
                signal = signals.Length > 1 ? SignalS.Convert(signals[1]) : null;
            }
            else if (analyzeSignal == AnalyzeSignal.BatteryAcRipple)
            {
                signalBattery = SignalS.Convert(signals[0]);
                signal = null;
            }

            capturedTime = DateTime.UtcNow;
            captured = true;
            // Analysis failures are reported on the status bar and not rethrown, so the capture
            // controller's callback thread does not receive the exception.
            try
            {
                Analyze();
            }
            catch (Exception)
            {
                ShowMessageOnApplicationsStatusBar(Resources.ResourceText77());
            }

        }

        /// <summary>
        /// Progress callback from the capture thread. BeginInvoke re-posts it to the UI thread
        /// without blocking the caller.
        /// </summary>
        void captureController_BlockModeUpdateEvent(object sender, EventArgs e)
        {
            if (Control.InvokeRequired)
            {
                Control.BeginInvoke(new MethodInvoker(() => captureController_BlockModeUpdateEvent(sender, e)));
                return;
            }

            double elapsed = (DateTime.Now - lastUpdate).TotalSeconds;
            if (indicatorForm == null || useIndicatorForm == false)
            {
                return;
            }

            // While within the capture length the bar shows the elapsed fraction scaled by the
            // table factor. For example, 5 s into a 10 s capture gives half of that factor. After
            // the capture length, the final message is shown at full scale.
            if (elapsed < captureTime)
            {
                indicatorForm.Progress = elapsed / captureTime * ConstantTables.GetDouble(8);
                indicatorForm.Message = String.Format(Resources.ResourceText74(), indicatorForm.Progress.ToString(StringResources.LookupString(26290)));
                return;
            }
            indicatorForm.Message = Resources.ResourceText79();
            indicatorForm.Progress = ConstantTables.GetDouble(8);
        }

        private void captureController_BufferingComplete(object sender, EventArgs e)
        {
            // Invoke is used so the dialog is closed before the capture thread continues.
            if (Control.InvokeRequired)
            {
                Control.Invoke(new MethodInvoker(() => captureController_BufferingComplete(sender, e)));
                return;
            }

            // The volatile field is copied to a local so another thread setting it to null cannot
            // interfere between the check and Close.
            IndicatorForm form = indicatorForm;
            if (form != null)
            {
                form.Close();
            }
        }
        #endregion

        /// <summary>
        /// Polling path. The timer is disabled while a tick runs so ticks cannot overlap, and it is
        /// re-enabled only when the tick ends without an exception; otherwise the capture is
        /// cancelled.
        /// </summary>
        private void timerUpdateGraphSignal_Tick(object sender, EventArgs e)
        {
            try
            {
                timerUpdateGraphSignal.Enabled = false;

                if (indicatorForm != null)
                {
                    double elapsed = (DateTime.Now - lastUpdate).TotalSeconds;
                    if (useIndicatorForm)
                    {
                        if (elapsed < captureTime)
                        {
                            indicatorForm.Progress = elapsed / captureTime * ConstantTables.GetDouble(8);
                            indicatorForm.Message = String.Format(Resources.ResourceText74(), indicatorForm.Progress.ToString(StringResources.LookupString(26288)));
                        }
                        else
                        {
                            indicatorForm.Message = Resources.ResourceText79();
                            indicatorForm.Progress = ConstantTables.GetDouble(8);
                        }
                    }
                }

                // A converter that has left the Running state has finished, so its data is read
                // directly and analyzed, and the plug-in returns to Idle.
                if (scope.State != DeviceStates.Running)
                {
                    ShowMessageOnApplicationsStatusBar(Resources.ResourceText73());
                    if (indicatorForm != null)
                    {
                        indicatorForm.Message = Resources.ResourceText73();
                        indicatorForm.Progress = ConstantTables.GetDouble(8);
                    }

                    signalCrankSensor = null;
                    signalBattery = null;
                    // The same channel layout as the streaming callback applies here, but the
                    // converter's data is used as SignalS directly with no conversion.
                    SignalS[] signals = (SignalS[])scope.GetData();
                    if (analyzeSignal == AnalyzeSignal.Both)
                    {
                        signalBattery = signals[0];
                        signalCrankSensor = signals[1];
                    }
                    else if (analyzeSignal == AnalyzeSignal.CrankSensor)
                    {
                        signalCrankSensor = signals[0];
                        signal = signals[1];
                    }
                    else if (analyzeSignal == AnalyzeSignal.BatteryAcRipple)
                    {
                        signalBattery = signals[0];
                        signal = null;
                    }

                    capturedTime = DateTime.UtcNow;
                    captured = true;
                    try
                    {
                        try
                        {
                            Analyze();
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(Resources.ResourceText77() + StringResources.LookupString(26302), Descriptor.Name);
                            ShowMessageOnApplicationsStatusBar(Resources.ResourceText77());
                        }
                    }
                    finally
                    {
                        indicatorForm.Close();
                        indicatorForm.Dispose();
                        indicatorForm = null;
                    }
                    mode = Modes.Idle;
                    cylinderSelector.ButtonStartStopUpdate(mode, scope);
                }

                timerUpdateGraphSignal.Enabled = true;
            }
            catch (Exception)
            {
                CancelCapture();
            }
        }

        private void signalView_MouseZoomed(object sender, EventArgs e)
        {
            resetZoomToolStripMenuItem.Enabled = true;
        }

        private void signalView_MouseClick(object sender, MouseEventArgs e)
        {
            // Opens the signal view's context menu at the click point when the button matches the
            // configured table value.
            if (e.Button == (MouseButtons)ConstantTables.GetInt(9))
            {
                signalView.ContextMenuStrip.Show(signalView, e.Location);
            }
        }

        private void cylinderSelector_LabelBatteryResultClick(object sender, EventArgs e)
        {
            // Clicking the battery result reveals the signal view at half the splitter height; it
            // does nothing if the view is already showing.
            if (!signalViewVisible)
            {
                signalViewVisible = true;
                enableSignalViewToolStripMenuItem.Checked = true;
                splitContainer.IsSplitterFixed = false;
                splitContainer.SplitterDistance = splitContainer.Size.Height / 2;
            }
        }

        private void indicatorForm_Cancel(object sender, EventArgs e)
        {
            CancelCapture();
            ShowMessageOnApplicationsStatusBar(Resources.ResourceText94());
        }

        private void CylinderSelector_OnOptionChangeEvent(object sender, EventArgs e)
        {
            ApplyOptions();
        }

        /// <summary>
        /// Shared by the constructor, settings load, options dialog and selector events. It pushes
        /// the cylinder count out and resets tracker and analyzers, sets the layout for the signal
        /// mode, then re-analyzes any stored signals.
        /// </summary>
        private void ApplyOptions()
        {
            ICommonOptions options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null && options.Contains(StringResources.LookupString(24850)))
            {
                options.Option(StringResources.LookupString(24850)).Value = CylinderSelector.CylinderCount;
            }

            cylinderSelector.ButtonCylCntUpdate();
            cylinderSelector.FiringOrder.CylinderCount = CylinderSelector.CylinderCount;
            // A firing order applies only with a non-default trigger type; Analyze passes the
            // firing order only when this control is enabled.
            cylinderSelector.FiringOrder.Enabled = triggerType != default(TriggerTypes);
            ResetTracker();
            if (analysisSuspended)
            {
                return;
            }

            if (analyzeSignal == AnalyzeSignal.BatteryAcRipple)
            {
                tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Percent;
                tableLayoutPanel1.ColumnStyles[0].Width = ConstantTables.GetFloat(0);
            }
            else
            {
                tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Percent;
                tableLayoutPanel1.ColumnStyles[0].Width = ConstantTables.GetFloat(1);
            }
            // Processes pending messages so the layout change is painted before a possibly long
            // analysis.
            Application.DoEvents();

            // With no stored signals there is nothing to re-analyze, so only the reset tracker
            // remains.
            if (signalBattery == null && signalCrankSensor == null)
            {
                return;
            }

            ShowMessageOnApplicationsStatusBar(Resources.ResourceText73());
            try
            {
                Analyze();
            }
            catch (FileNotFoundException ex)
            {
                // A missing-file path is split at backslashes. When there are at least four parts
                // and the second through fourth start with the looked-up prefixes, the first eight
                // characters are cut from the second part and shown with the first part. For a
                // path with parts A, B, C, D that match, the message shows A and B minus its first
                // eight characters. Any other path shows the exception message.
                string[] parts = ex.FileName.Split(separator, StringSplitOptions.None);
                if (parts.Length > 3
                    && parts[1].StartsWith(StringResources.LookupString(25079))
                    && parts[2].StartsWith(StringResources.LookupString(25084))
                    && parts[3].StartsWith(StringResources.LookupString(25061)))
                {
                    parts[1] = parts[1].Substring(8);
                    ShowMessageOnApplicationsStatusBar(string.Format(Resources.ResourceText48(), parts[0], parts[1]));
                }
                else
                {
                    ShowMessageOnApplicationsStatusBar(string.Format(Resources.ResourceText47(), ex.Message));
                }
            }
            catch (Exception)
            {
                ShowMessageOnApplicationsStatusBar(Resources.ResourceText77());
            }
        }

        /// <summary>
        /// Empties both views and restores the bar graph's vertical range from the table, so a new
        /// capture does not start with scaling from the previous one.
        /// </summary>
        private void ResetViews()
        {
            barGraphView.Data.Clear();
            barGraphView.AccelRangeY = new RangeD(ConstantTables.GetDouble(9), ConstantTables.GetDouble(10));
            signalView.Clear();
            signalView.AutoScale = true;
        }

        /// <summary>
        /// Starts accumulation from scratch at the current cylinder count, forgets recorded
        /// extremes and recreates both analyzers so they match the same count.
        /// </summary>
        private void ResetTracker()
        {
            tracker = new CylinderBalanceTracker(CylinderSelector.CylinderCount);
            minMaxRecorder.ResetMemory();
            CreateAnalyzers();
        }

        private void CreateAnalyzers()
        {
            analyzerBattery = new CylinderBalanceAnalyzer(InputSignal.Battery, CylinderSelector.CylinderCount);
            analyzerCrankSensor = new CylinderBalanceAnalyzer(InputSignal.CrankSensor, CylinderSelector.CylinderCount);
        }

        /// <summary>
        /// Builds a two-option dialog. UpdateOptionsForm and menuOptions_Click read index 0 as the
        /// show-wizard flag and index 1 as the analyze-signal mode, so the order here must stay the
        /// same.
        /// </summary>
        private void CreateOptionsForm()
        {
            EnumOption<AnalyzeSignal> analyzeSignalOption = new EnumOption<AnalyzeSignal>(Resources.ResourceText18(), Resources.GetResourceManager());
            analyzeSignalOption.RemoveType(Resources.ResourceText2());

            Option[] options = new Option[2];
            options[0] = new BoolOption(Resources.ResourceText91(), true);
            options[1] = analyzeSignalOption;
            optionsForm = new OptionsForm(Descriptor.Title + StringResources.LookupString(25134) + Resources.ResourceText44(), options);
        }

        /// <summary>
        /// Does nothing without a converter. Otherwise it resets accumulated data, stops the
        /// converter and playback, configures a streaming capture of captureTime seconds, and
        /// blocks in a modal progress dialog until a callback, the cancel button or CancelCapture
        /// closes it.
        /// </summary>
        private void StartCapture()
        {
            if (scope != null)
            {
                ResetTracker();
                if (!captureControllerStart.Running)
                {
                    captureControllerStart.Start();
                }
                cylinderSelector.CaptureNotificationStart();

                // Any capture the converter is still running is stopped before the new
                // configuration is applied.
                scope.StopCapture();
                StopWorker();
                // This start time drives the progress dialog's elapsed fraction.
                lastUpdate = DateTime.Now;
                mode = Modes.Power;
                cylinderSelector.ButtonStartStopUpdate(mode, scope);
                captureController.CaptureTime = captureTime;
                cylinderSelector.SetPlayButtonVisibility = false;
                converterController.ConfigureStreamingCapture(captureTime);
                useIndicatorForm = true;

                indicatorForm = new IndicatorForm();
                indicatorForm.Cancel += new EventHandler(indicatorForm_Cancel);
                // Centres the dialog over the parent form. For example, a parent at Left 100 and
                // 800 wide with a 300-wide dialog gives Left 100 + (800 − 300) / 2 = 350.
                indicatorForm.Left = ParentForm.Left + (ParentForm.Width - indicatorForm.Width) / 2;
                indicatorForm.Top = ParentForm.Top + (ParentForm.Height - indicatorForm.Height) / 2;
                indicatorForm.Message = Resources.ResourceText95();

                analyzerBattery.ClearVirtualTriggers();
                captureController.CurrentCaptureMode = CaptureController.CaptureMode.Streaming;
                captureController.Start();

                if (useIndicatorForm)
                {
                    // ShowDialog runs its own message loop, so callbacks marshalled with Invoke or
                    // BeginInvoke still run on the UI thread while it is open.
                    indicatorForm.ShowDialog(ParentForm);
                }
            }
        }

        /// <summary>
        /// Common stop path for cancel, disconnect, completion and probe changes. It must run on
        /// the UI thread because it touches controls and disposes the progress dialog.
        /// </summary>
        private void CancelCapture()
        {
            captureController.Stop();
            cylinderSelector.CaptureNotificationStop();
            cylinderSelector.SetPlayButtonVisibility = true;
            mode = Modes.Idle;

            if (indicatorForm != null && useIndicatorForm)
            {
                indicatorForm.Close();
                indicatorForm.Dispose();
                indicatorForm = null;
                // Lets the closing dialog finish its message processing before the buttons are
                // updated.
                Application.DoEvents();
            }
            cylinderSelector.ButtonStartStopUpdate(mode, scope);
        }

        /// <summary>
        /// Runs the analyzer for each input the mode selects, and the finally block passes whatever
        /// results were produced (possibly none) to UpdateResults. An analyzer exception still
        /// reaches the caller after that.
        /// </summary>
        private void Analyze()
        {
            CylinderBalanceAnalyzeResult batteryResult = null;
            CylinderBalanceAnalyzeResult crankSensorResult = null;
            try
            {
                int[] firingOrder = cylinderSelector.FiringOrder.Enabled ? cylinderSelector.FiringOrder.FiringOrder.ToArray() : null;

                if (analyzeSignal == AnalyzeSignal.BatteryAcRipple || analyzeSignal == AnalyzeSignal.Both)
                {
                    if (analyzerBattery != null && signalBattery != null)
                    {
                        batteryResult = analyzerBattery.Analyze(new CylinderBalanceAnalyzeArgs(signalBattery, signal, triggerType, CylinderSelector.CylinderCount, firingOrder));
                    }
                }
                if (analyzeSignal == AnalyzeSignal.CrankSensor || analyzeSignal == AnalyzeSignal.Both)
                {
                    if (analyzerCrankSensor != null)
                    {
                        // In crank-sensor mode a signal that arrived in the battery slot is moved
                        // to the crank slot. The time-signal loop on load, for example, puts its
                        // history into signalBattery.
                        if (analyzeSignal == AnalyzeSignal.CrankSensor && signalCrankSensor == null && signalBattery != null)
                        {
                            signalCrankSensor = signalBattery;
                            signalBattery = null;
                        }

                        if (signalCrankSensor != null)
                        {
                            crankSensorResult = analyzerCrankSensor.Analyze(new CylinderBalanceAnalyzeArgs(signalCrankSensor, signal, triggerType, CylinderSelector.CylinderCount, firingOrder));
                        }
                    }
                }
            }
            finally
            {
                UpdateResults(batteryResult, crankSensorResult, true);
            }
        }

        /// <summary>
        /// Copies the current fields into the dialog before showing it, in the index order set by
        /// CreateOptionsForm.
        /// </summary>
        private void UpdateOptionsForm()
        {
            optionsForm.Options[0].Value = showWizardOnStart;
            optionsForm.Options[1].Value = analyzeSignal;
        }

        private void menuOptions_Click(object sender, EventArgs e)
        {
            // A running capture and any playback are stopped before the options dialog opens,
            // because applying options resets the tracker.
            if (mode != Modes.Idle)
            {
                try
                {
                    cylinderSelector.SetPlayButtonText = Resources.ResourceText88();
                    StopWorker();
                    CancelCapture();
                    ShowMessageOnApplicationsStatusBar(Resources.ResourceText84());
                }
                catch (Exception)
                {
                    ShowMessageOnApplicationsStatusBar(Resources.ResourceText47());
                }
            }

            UpdateOptionsForm();
            // Only OK applies the choices; cancelling leaves the fields and tracker unchanged.
            if (optionsForm.ShowDialog(this) == DialogResult.OK)
            {
                Application.DoEvents();
                showWizardOnStart = (bool)optionsForm.Options[0].Value;
                analyzeSignal = (AnalyzeSignal)optionsForm.Options[1].Value;
                ApplyOptions();
            }
        }

        /// <summary>
        /// The Start button toggles. In Idle it clears recorded extremes and views and starts a
        /// capture; otherwise it cancels the one running. A missing or disconnected converter is
        /// reported in a message box.
        /// </summary>
        private void CylinderSelector_StartClicked(object sender, EventArgs e)
        {
            try
            {
                if (mode == Modes.Idle)
                {
                    Application.DoEvents();
                    minMaxRecorder.ResetMemory();
                    ResetViews();
                    StartCapture();
                }
                else
                {
                    try
                    {
                        CancelCapture();
                        ShowMessageOnApplicationsStatusBar(Resources.ResourceText84());
                    }
                    catch (Exception)
                    {
                        ShowMessageOnApplicationsStatusBar(Resources.ResourceText47());
                    }
                }
            }
            catch (ConverterNotFoundException ex)
            {
                MessageBox.Show(ex.Message, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (ConverterDisconnectedException ex)
            {
                MessageBox.Show(ex.Message, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Reads the block written by SaveCommon. Version 1.1 added the captured flag and time, and
        /// 1.2 dropped four doubles and a string and added the extra signal. The string is copied
        /// to a shared option only when non-empty and the option exists.
        /// </summary>
        private void LoadCommon(BinaryReader reader, Version fileVersion)
        {
            cylinderSelector.SetCylinder(reader.ReadInt32());
            analyzeSignal = (AnalyzeSignal)reader.ReadInt32();

            if (fileVersion < new Version(1, 2))
            {
                reader.ReadDouble();
                reader.ReadDouble();
                reader.ReadDouble();
                reader.ReadDouble();
                ICommonOptions options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
                string value = reader.ReadString();
                if (value != string.Empty && options.Contains(StringResources.LookupString(25292)))
                {
                    options.Option(StringResources.LookupString(25292)).Value = value;
                }
            }

            if (fileVersion >= new Version(1, 1))
            {
                captured = reader.ReadBoolean();
                capturedTime = DateTime.FromBinary(reader.ReadInt64());
            }
            else
            {
                captured = false;
            }

            // An empty signal is how SaveCommon stores a null signal, so zero length is turned
            // back into null.
            signalBattery = (SignalS)Signal.LoadOne(reader);
            if (signalBattery.Length == 0)
            {
                signalBattery = null;
            }
            signalCrankSensor = (SignalS)Signal.LoadOne(reader);
            if (signalCrankSensor.Length == 0)
            {
                signalCrankSensor = null;
            }

            if (fileVersion >= new Version(1, 2))
            {
                signal = (SignalS)Signal.LoadOne(reader);
                return;
            }
            signal = null;
        }

        /// <summary>
        /// A marker of zero means a time-signal loop follows; SaveTimeSignalLoop writes zero in
        /// every case. When the loop has channels its first history replaces the battery signal,
        /// and playback is offered.
        /// </summary>
        private void LoadTimeSignalLoop(BinaryReader reader)
        {
            bool hasLoop = reader.ReadInt32() == 0;
            cylinderSelector.SetPlayButtonVisibility = hasLoop;
            if (hasLoop)
            {
                TimeSignalLoops loops = TimeSignalLoops.Load(reader);
                signalBattery = loops.ActiveChannels > 0 ? loops.History(0) : null;
            }
        }

        /// <summary>
        /// Reads trigger type and range flag and skips two reserved integers. An IOException,
        /// including end of stream, is swallowed so older data keeps the current values.
        /// </summary>
        private void LoadSettingsBlock(BinaryReader reader)
        {
            try
            {
                triggerType = ToTriggerType(reader.ReadInt32());
                extendedRange = reader.ReadBoolean();
                reader.ReadInt32();
                reader.ReadInt32();
            }
            catch (IOException)
            {
            }
        }

        private void LoadResults(BinaryReader reader, Version fileVersion)
        {
            tracker = CylinderBalanceTracker.Read(reader, fileVersion);
        }

        /// <summary>
        /// Write order is settings block (which includes the common block and loop) then tracker;
        /// LoadFromBinaryReader reads them back in the same order.
        /// </summary>
        private void SaveData(BinaryWriter writer)
        {
            SaveSettingsBlock(writer);
            tracker.Write(writer);
        }

        private void SaveSettingsBlock(BinaryWriter writer)
        {
            SaveTimeSignalLoop(writer);
            writer.Write((int)triggerType);
            writer.Write(extendedRange);
            writer.Write(0);
            writer.Write(0);
        }

        /// <summary>
        /// The common block is written first, then a zero marker and either the live loop or an
        /// empty one, so the reader always finds a loop to load.
        /// </summary>
        private void SaveTimeSignalLoop(BinaryWriter writer)
        {
            SaveCommon(writer);
            writer.Write(0);
            if (captureController.IsTimeSignalLoopActive())
            {
                captureController.TimeSignalLoop.Save(writer);
                return;
            }
            new TimeSignalLoops(0, ConstantTables.GetDouble(10), ConstantTables.GetDouble(10)).Save(writer);
        }

        /// <summary>
        /// Null signals are written as empty SignalS instances to keep the layout fixed; LoadCommon
        /// turns zero-length signals back into null.
        /// </summary>
        private void SaveCommon(BinaryWriter writer)
        {
            writer.Write(CylinderSelector.CylinderCount);
            writer.Write((int)analyzeSignal);
            writer.Write(captured);
            writer.Write(capturedTime.ToBinary());

            if (signalBattery != null)
            {
                signalBattery.Save(writer);
            }
            else
            {
                new SignalS().Save(writer);
            }

            if (signalCrankSensor != null)
            {
                signalCrankSensor.Save(writer);
            }
            else
            {
                new SignalS().Save(writer);
            }

            if (signal != null)
            {
                signal.Save(writer);
                return;
            }
            new SignalS().Save(writer);
        }

        private void resetZoomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Redrawing the page discards the zoom, because UpdateSignalView clears the view and
            // turns auto-scale back on.
            UpdateSignalView();
        }

        /// <summary>
        /// Changing the page updates the menu checks and redraws; choosing the current page does
        /// nothing.
        /// </summary>
        private void SelectTriggerChoice(TriggerChoice choice)
        {
            if (triggerChoice != choice)
            {
                triggerChoice = choice;
                UpdateSlotChecks();
                UpdateSignalView();
            }
        }

        private void slot0ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot0);
        }

        private void slot1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot1);
        }

        private void slot2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot2);
        }

        private void slot3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot3);
        }

        private void slot4ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot4);
        }

        private void slot5ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot5);
        }

        private void slot6ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot6);
        }

        private void slot7ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot7);
        }

        private void slot8ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot8);
        }

        private void slot9ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTriggerChoice(TriggerChoice.Slot9);
        }

        /// <summary>
        /// Keeps exactly one page check mark in step with triggerChoice after a selection.
        /// </summary>
        private void UpdateSlotChecks()
        {
            slot0ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot0;
            slot1ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot1;
            slot2ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot2;
            slot3ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot3;
            slot4ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot4;
            slot5ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot5;
            slot6ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot6;
            slot7ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot7;
            slot8ToolStripMenuItem.Checked = triggerChoice == TriggerChoice.Slot8;
        }

        /// <summary>
        /// Each display toggle flips its flag, mirrors it in the menu check and rebuilds the bar
        /// graph from the tracker.
        /// </summary>
        private void enableDisplayVariationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            displayVariation = !displayVariation;
            enableDisplayVariationToolStripMenuItem.Checked = displayVariation;
            UpdateBarGraph();
        }

        private void enableMinMaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            displayMinMax = !displayMinMax;
            enableMinMaxToolStripMenuItem.Checked = displayMinMax;
            UpdateBarGraph();
        }

        private void enableMisfireToolStripMenuItem_Click(object sender, EventArgs e)
        {
            displayMisfire = !displayMisfire;
            enableMisfireToolStripMenuItem.Checked = displayMisfire;
            UpdateBarGraph();
        }

        private void enableSignalViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Showing the view splits the space evenly and unlocks the splitter; hiding it
            // collapses the top panel to zero and locks it again.
            signalViewVisible = !signalViewVisible;
            enableSignalViewToolStripMenuItem.Checked = signalViewVisible;
            if (signalViewVisible)
            {
                splitContainer.IsSplitterFixed = false;
                splitContainer.SplitterDistance = splitContainer.Size.Height / 2;
                return;
            }
            splitContainer.IsSplitterFixed = true;
            splitContainer.SplitterDistance = 0;
        }

        private void cylinderSelector_SetUpButtonClicked(object sender, EventArgs e)
        {
            CreateWizard();
            ShowWizard();
        }

        /// <summary>
        /// The wizard is created once and reused, so its completed handler is attached only once.
        /// </summary>
        private void CreateWizard()
        {
            if (wizard == null)
            {
                wizard = new CylinderBalanceWizard(this, converterController, captureController);
                wizard.AddCompletedHandler(new CylinderBalanceWizard.CompletedHandler(wizard_Completed));
            }
        }

        /// <summary>
        /// After Abort the wizard is not shown. OK from the wizard starts a capture immediately
        /// with the converter it was given.
        /// </summary>
        private void ShowWizard()
        {
            if (reset)
            {
                return;
            }
            wizard.ApplyConverter(scope);
            if (wizard.ShowDialog(this) == DialogResult.OK)
            {
                StartCapture();
            }
        }

        private void wizard_Completed(object sender, EventArgs e)
        {
            // Applies the wizard's cylinder count, re-registers both capture callbacks on the
            // shared controller, and resets the trigger type to default, so the next ApplyOptions
            // disables the firing order.
            cylinderSelector.SetCylinder(CylinderBalanceStep.GetCylinderCount());
            captureController.SetSignalHistoryUpdateCallBack(this.CaptureController_DataCaptureComplete);
            captureController.SetStreamingSignalHistoryUpdateCallBack(this.CaptureController_StreamingDataCaptureComplete);
            triggerType = default(TriggerTypes);
        }

        private void CylinderBalance_PlayButtonClick(object sender, EventArgs e)
        {
            TogglePlayback();
        }

        /// <summary>
        /// A worker reporting Running is stopped. In every other case StartWorker decides; a worker
        /// inside its sleep reports WaitSleepJoin, and StartWorker stops that one too.
        /// </summary>
        private void TogglePlayback()
        {
            if (updateThread != null && updateThread.ThreadState == ThreadState.Running)
            {
                StopWorker();
                return;
            }
            StartWorker();
        }

        private void StopWorker()
        {
            lock (locker)
            {
                // Clearing the flag only requests an exit; the loop leaves after its current
                // sleep.
                worker_RunWorker = false;
                cylinderSelector.SetPlayButtonText = Resources.ResourceText88();
            }
        }

        private void StartWorker()
        {
            cylinderSelector.SetPlayButtonText = Resources.ResourceText92();
            // A thread cannot be restarted, so a finished thread is replaced with a new one. A
            // thread that has started and not stopped is asked to stop and left in place.
            if (updateThread == null)
            {
                updateThread = new Thread(new ThreadStart(UpdateWorker));
            }

            if (updateThread.ThreadState != ThreadState.Unstarted)
            {
                if (updateThread.ThreadState != ThreadState.Stopped)
                {
                    StopWorker();
                    return;
                }
                updateThread = new Thread(new ThreadStart(UpdateWorker));
            }

            // The run flag is set before Start under the lock, so the new loop cannot see a stale
            // false from an earlier stop.
            lock (locker)
            {
                Tracer.WriteInfo(StringResources.LookupString(27897), "", true, false,
                                 StringResources.LookupString(27870), StringResources.LookupString(27841), ConstantTables.GetInt(15));
                worker_RunWorker = true;
                updateThread.Start();
            }
        }

        /// <summary>
        /// Runs off the UI thread. After SetCycleCount(-1) it redraws once for each successful
        /// TryBuildResults, pausing between steps, until the tracker stops returning true or
        /// playback is stopped. UpdateBarGraph marshals itself to the UI thread.
        /// </summary>
        private void UpdateWorker()
        {
            tracker.SetCycleCount(-1);
            while (tracker.TryBuildResults())
            {
                UpdateBarGraph();
                Thread.Sleep(ConstantTables.GetInt(16));
                if (!worker_RunWorker)
                {
                    Tracer.WriteInfo(StringResources.LookupString(27781), "", true, false,
                                     StringResources.LookupString(28539), StringResources.LookupString(28523), ConstantTables.GetInt(17));
                    break;
                }
            }

            // The button text is reset on the UI thread. If the control can no longer accept
            // Invoke, for example after its handle is gone, the exception is only traced.
            try
            {
                Control.Invoke(new MethodInvoker(ResetPlayButtonText));
            }
            catch (InvalidOperationException ex)
            {
                Tracer.WriteExceptionAsInfo(ex, true);
            }
        }

        /// <summary>
        /// Writes format 2 of the settings file, replacing any existing one. The layout is marker
        /// 2, cylinder count, capture time, trigger type, two zero ints, a false flag, the
        /// show-wizard flag and a trailing zero int.
        /// </summary>
        private void SaveSettings()
        {
            using (FileStream stream = File.Create(DataFileLocator.GetDataFilePath()))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                try
                {
                    writer.Write(2);
                    writer.Write(CylinderSelector.CylinderCount);
                    writer.Write(captureTime);
                    writer.Write((int)triggerType);
                    writer.Write(0);
                    writer.Write(0);
                    writer.Write(false);
                    writer.Write(showWizardOnStart);
                    writer.Write(0);
                }
                catch (IOException ex)
                {
                    Tracer.WriteExceptionAsInfo(ex, true);
                }
            }
        }

        /// <summary>
        /// Reads formats 1 and 2, which differ only by one extra boolean in format 1. Any other
        /// marker or a read failure loads defaults. The finally block refreshes the options form
        /// and applies options whatever the outcome.
        /// </summary>
        private void LoadSettings()
        {
            string path = DataFileLocator.GetDataFilePath();
            if (File.Exists(path))
            {
                using (FileStream stream = File.Open(path, FileMode.Open))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    try
                    {
                        int fileVersion = reader.ReadInt32();
                        if (fileVersion == 1)
                        {
                            int cylinderCount = reader.ReadInt32();
                            cylinderSelector.SetCylinder(cylinderCount);
                            captureTime = reader.ReadDouble();
                            triggerType = ToTriggerType(reader.ReadInt32());
                            reader.ReadInt32();
                            reader.ReadInt32();
                            reader.ReadBoolean();
                            reader.ReadBoolean();
                            showWizardOnStart = reader.ReadBoolean();
                            reader.ReadInt32();
                        }
                        else if (fileVersion == 2)
                        {
                            int cylinderCount = reader.ReadInt32();
                            cylinderSelector.SetCylinder(cylinderCount);
                            captureTime = reader.ReadDouble();
                            triggerType = ToTriggerType(reader.ReadInt32());
                            reader.ReadInt32();
                            reader.ReadInt32();
                            reader.ReadBoolean();
                            showWizardOnStart = reader.ReadBoolean();
                            reader.ReadInt32();
                        }
                        else
                        {
                            throw new IOException();
                        }
                    }
                    catch (IOException ex)
                    {
                        Tracer.WriteExceptionAsInfo(ex, true);
                        LoadDefaultSettings();
                    }
                    catch (Exception)
                    {
                        LoadDefaultSettings();
                    }
                    finally
                    {
                        UpdateOptionsForm();
                        ApplyOptions();
                    }
                }
                return;
            }

            // With no settings file, defaults are used and options are not reapplied here; the
            // constructor has already applied them once.
            Tracer.WriteInfo(StringResources.LookupString(28425), "", true, false,
                             StringResources.LookupString(28637), StringResources.LookupString(28622), ConstantTables.GetInt(18));
            LoadDefaultSettings();
        }

        /// <summary>
        /// Restores the values that the settings file would otherwise supply, with the cylinder
        /// count taken from Persistence.
        /// </summary>
        private void LoadDefaultSettings()
        {
            Tracer.WriteInfo(StringResources.LookupString(31758), "", true, false,
                             StringResources.LookupString(31979), StringResources.LookupString(31943), ConstantTables.GetInt(19));
            int cylinderCount = Persistence.CylinderCount;
            cylinderSelector.SetCylinder(cylinderCount);
            captureTime = ConstantTables.GetDouble(0);
            triggerType = default(TriggerTypes);
            extendedRange = true;
            showWizardOnStart = true;
        }

        /// <summary>
        /// The components container owns the timers and context menus, so disposing it releases
        /// them with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls: a two-row table with the split container (signal view
        /// over bar graph) above the cylinder selector, context menus for both views, and event
        /// wiring for menus, mouse and the polling timer. It also sets the selector's static
        /// cylinder count from Persistence before the selector is configured.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            BrivaVik.Ranges.RangeD signalRangeX = new BrivaVik.Ranges.RangeD();
            BrivaVik.Controls.Grid signalGrid = new BrivaVik.Controls.Grid();
            BrivaVik.Controls.Grid barGrid = new BrivaVik.Controls.Grid();
            BrivaVik.Ranges.RangeD accelRange = new BrivaVik.Ranges.RangeD();
            this.timerUpdateGraphBar = new System.Windows.Forms.Timer(this.components);
            this.signalView = new BrivaVik.Controls.SignalView();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.resetZoomToolStripMenuItem = new ToolStripMenuItem();
            this.signalViewToolStripMenuItem = new ToolStripMenuItem();
            this.slot0ToolStripMenuItem = new ToolStripMenuItem();
            this.slot1ToolStripMenuItem = new ToolStripMenuItem();
            this.slot2ToolStripMenuItem = new ToolStripMenuItem();
            this.slot7ToolStripMenuItem = new ToolStripMenuItem();
            this.slot3ToolStripMenuItem = new ToolStripMenuItem();
            this.slot4ToolStripMenuItem = new ToolStripMenuItem();
            this.slot5ToolStripMenuItem = new ToolStripMenuItem();
            this.slot6ToolStripMenuItem = new ToolStripMenuItem();
            this.slot8ToolStripMenuItem = new ToolStripMenuItem();
            this.slot9ToolStripMenuItem = new ToolStripMenuItem();
            this.cylinderSelector = new CylinderSelector();
            this.splitContainer = new SplitContainer();
            this.barGraphView = new MelnoZa.Common.BarGraphView();
            this.contextMenuStrip2 = new ContextMenuStrip(this.components);
            this.enableDisplayVariationToolStripMenuItem = new ToolStripMenuItem();
            this.enableMisfireToolStripMenuItem = new ToolStripMenuItem();
            this.enableSignalViewToolStripMenuItem = new ToolStripMenuItem();
            this.enableMinMaxToolStripMenuItem = new ToolStripMenuItem();
            this.timerUpdateGraphSignal = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.contextMenuStrip1.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // signalView
            // 
            this.signalView.AutoScale = false;
            this.signalView.AutoScaleX = false;
            this.signalView.AutoScaleY = false;
            this.signalView.BackColor = Color.White;
            this.signalView.BorderStyle = BorderStyle.FixedSingle;
            this.signalView.ChannelBackColor = Color.White;
            this.signalView.ChannelCount = 1;
            this.signalView.ChannelLayout = default(ChannelLayouts);
            this.signalView.ContextMenuStrip = this.contextMenuStrip1;
            this.signalView.Dock = DockStyle.Fill;
            this.signalView.ForeColor = Color.Black;
            signalGrid.Color = Color.LightGray;
            signalGrid.DashStyle = DashStyle.Solid;
            signalGrid.Visible = true;
            this.signalView.Grid = signalGrid;
            this.signalView.GridVisible = true;
            this.signalView.Location = new Point(0, 0);
            this.signalView.MasterYAxis = 0;
            this.signalView.MouseMode = MouseModes.Zoom;
            this.signalView.MouseZooming = ScrollBars.Horizontal;
            this.signalView.Name = StringResources.LookupString(30720);
            this.signalView.Padding = new Padding(5);
            signalRangeX.High = ConstantTables.GetDouble(10);
            signalRangeX.Length = ConstantTables.GetDouble(10);
            signalRangeX.Low = ConstantTables.GetDouble(9);
            this.signalView.RangeX = signalRangeX;
            this.signalView.ShowXAxis = true;
            this.signalView.ShowYAxis = false;
            this.signalView.Signal = null;
            this.signalView.Size = new Size(ConstantTables.GetInt(20), ConstantTables.GetInt(21));
            this.signalView.TabIndex = 1;
            this.signalView.XAxisColor = SystemColors.ControlText;
            this.signalView.MouseClick += new MouseEventHandler(this.signalView_MouseClick);
            this.signalView.MouseZoomed += new EventHandler(this.signalView_MouseZoomed);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.resetZoomToolStripMenuItem,
                this.signalViewToolStripMenuItem});
            this.contextMenuStrip1.Name = StringResources.LookupString(31250);
            this.contextMenuStrip1.Size = new Size(ConstantTables.GetInt(22), ConstantTables.GetInt(23));
            // 
            // resetZoomToolStripMenuItem
            // 
            this.resetZoomToolStripMenuItem.Name = StringResources.LookupString(30967);
            this.resetZoomToolStripMenuItem.Size = new Size(ConstantTables.GetInt(24), ConstantTables.GetInt(25));
            this.resetZoomToolStripMenuItem.Text = Resources.ResourceText43();
            this.resetZoomToolStripMenuItem.Click += new EventHandler(this.resetZoomToolStripMenuItem_Click);
            // 
            // signalViewToolStripMenuItem
            // 
            this.signalViewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.slot0ToolStripMenuItem,
                this.slot1ToolStripMenuItem,
                this.slot2ToolStripMenuItem,
                this.slot7ToolStripMenuItem,
                this.slot3ToolStripMenuItem,
                this.slot4ToolStripMenuItem,
                this.slot5ToolStripMenuItem,
                this.slot6ToolStripMenuItem,
                this.slot8ToolStripMenuItem,
                this.slot9ToolStripMenuItem});
            this.signalViewToolStripMenuItem.Name = StringResources.LookupString(30956);
            this.signalViewToolStripMenuItem.Size = new Size(ConstantTables.GetInt(24), ConstantTables.GetInt(25));
            this.signalViewToolStripMenuItem.Text = Resources.ResourceText42();
            // 
            // slot0ToolStripMenuItem
            // 
            this.slot0ToolStripMenuItem.Name = StringResources.LookupString(31701);
            this.slot0ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot0ToolStripMenuItem.Text = Resources.ResourceText25();
            this.slot0ToolStripMenuItem.Click += new EventHandler(this.slot0ToolStripMenuItem_Click);
            // 
            // slot1ToolStripMenuItem
            // 
            this.slot1ToolStripMenuItem.Name = StringResources.LookupString(31695);
            this.slot1ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot1ToolStripMenuItem.Text = Resources.ResourceText27();
            this.slot1ToolStripMenuItem.Click += new EventHandler(this.slot1ToolStripMenuItem_Click);
            // 
            // slot2ToolStripMenuItem
            // 
            this.slot2ToolStripMenuItem.Name = StringResources.LookupString(30873);
            this.slot2ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot2ToolStripMenuItem.Text = Resources.ResourceText11();
            this.slot2ToolStripMenuItem.Click += new EventHandler(this.slot2ToolStripMenuItem_Click);
            // 
            // slot7ToolStripMenuItem
            // 
            this.slot7ToolStripMenuItem.Name = StringResources.LookupString(31615);
            this.slot7ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot7ToolStripMenuItem.Text = Resources.ResourceText13();
            this.slot7ToolStripMenuItem.Click += new EventHandler(this.slot7ToolStripMenuItem_Click);
            // 
            // slot3ToolStripMenuItem
            // 
            this.slot3ToolStripMenuItem.Name = StringResources.LookupString(31471);
            this.slot3ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot3ToolStripMenuItem.Text = Resources.ResourceText9();
            this.slot3ToolStripMenuItem.Click += new EventHandler(this.slot3ToolStripMenuItem_Click);
            // 
            // slot4ToolStripMenuItem
            // 
            this.slot4ToolStripMenuItem.Name = StringResources.LookupString(31536);
            this.slot4ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot4ToolStripMenuItem.Text = Resources.ResourceText31();
            this.slot4ToolStripMenuItem.Click += new EventHandler(this.slot4ToolStripMenuItem_Click);
            // 
            // slot5ToolStripMenuItem
            // 
            this.slot5ToolStripMenuItem.Name = StringResources.LookupString(31509);
            this.slot5ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot5ToolStripMenuItem.Text = Resources.ResourceText32();
            this.slot5ToolStripMenuItem.Click += new EventHandler(this.slot5ToolStripMenuItem_Click);
            // 
            // slot6ToolStripMenuItem
            // 
            this.slot6ToolStripMenuItem.Name = StringResources.LookupString(31631);
            this.slot6ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot6ToolStripMenuItem.Text = Resources.ResourceText39();
            this.slot6ToolStripMenuItem.Click += new EventHandler(this.slot6ToolStripMenuItem_Click);
            // 
            // slot8ToolStripMenuItem
            // 
            this.slot8ToolStripMenuItem.Name = StringResources.LookupString(31312);
            this.slot8ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot8ToolStripMenuItem.Text = Resources.ResourceText37();
            this.slot8ToolStripMenuItem.Click += new EventHandler(this.slot8ToolStripMenuItem_Click);
            // 
            // slot9ToolStripMenuItem
            // 
            this.slot9ToolStripMenuItem.Name = StringResources.LookupString(30906);
            this.slot9ToolStripMenuItem.Size = new Size(ConstantTables.GetInt(27), ConstantTables.GetInt(25));
            this.slot9ToolStripMenuItem.Text = Resources.ResourceText36();
            this.slot9ToolStripMenuItem.Click += new EventHandler(this.slot9ToolStripMenuItem_Click);
            CylinderSelector.CylinderCount = Persistence.CylinderCount;
            // 
            // cylinderSelector
            // 
            this.cylinderSelector.Dock = DockStyle.Fill;
            this.cylinderSelector.HideNonCylinderButtons = false;
            this.cylinderSelector.Location = new Point(3, ConstantTables.GetInt(28));
            this.cylinderSelector.Name = StringResources.LookupString(31554);
            this.cylinderSelector.SetPlayButtonText = Resources.ResourceText24();
            this.cylinderSelector.SetPlayButtonVisibility = true;
            this.cylinderSelector.SignalQualityMeter = ConstantTables.GetDouble(9);
            this.cylinderSelector.Size = new Size(ConstantTables.GetInt(20), ConstantTables.GetInt(29));
            this.cylinderSelector.TabIndex = 8;
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer.Location = new Point(3, 3);
            this.splitContainer.Name = StringResources.LookupString(31266);
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.signalView);
            this.splitContainer.Panel1MinSize = 0;
            this.splitContainer.Panel2.Controls.Add(this.barGraphView);
            this.splitContainer.Size = new Size(ConstantTables.GetInt(20), ConstantTables.GetInt(31));
            this.splitContainer.SplitterDistance = ConstantTables.GetInt(21);
            this.splitContainer.TabIndex = 6;
            // 
            // barGraphView
            // 
            this.barGraphView.AutoScale = false;
            this.barGraphView.BackColor = SystemColors.Window;
            this.barGraphView.BorderStyle = BorderStyle.FixedSingle;
            this.barGraphView.ContextMenuStrip = this.contextMenuStrip2;
            this.barGraphView.Dock = DockStyle.Fill;
            this.barGraphView.ErrorMessage = Resources.ResourceText6();
            this.barGraphView.ErrorOccurred = false;
            barGrid.Color = Color.LightGray;
            barGrid.DashStyle = DashStyle.Solid;
            barGrid.Visible = true;
            this.barGraphView.Grid = barGrid;
            this.barGraphView.Location = new Point(0, 0);
            this.barGraphView.Name = StringResources.LookupString(31729);
            this.barGraphView.Padding = new Padding(5);
            accelRange.High = ConstantTables.GetDouble(10);
            accelRange.Length = ConstantTables.GetDouble(10);
            accelRange.Low = ConstantTables.GetDouble(9);
            this.barGraphView.AccelRangeY = accelRange;
            this.barGraphView.ShowStats = false;
            this.barGraphView.Size = new Size(ConstantTables.GetInt(20), ConstantTables.GetInt(32));
            this.barGraphView.TabIndex = 3;
            this.barGraphView.AccelUnit = StaticUnits.Unit;
            this.barGraphView.ValuesVisible = false;
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new ToolStripItem[] {
                this.enableDisplayVariationToolStripMenuItem,
                this.enableMisfireToolStripMenuItem,
                this.enableSignalViewToolStripMenuItem});
            this.contextMenuStrip2.Name = StringResources.LookupString(30943);
            this.contextMenuStrip2.Size = new Size(ConstantTables.GetInt(33), ConstantTables.GetInt(34));
            // 
            // enableDisplayVariationToolStripMenuItem
            // 
            this.enableDisplayVariationToolStripMenuItem.Name = StringResources.LookupString(30912);
            this.enableDisplayVariationToolStripMenuItem.Size = new Size(ConstantTables.GetInt(35), ConstantTables.GetInt(25));
            this.enableDisplayVariationToolStripMenuItem.Text = Resources.ResourceText41();
            this.enableDisplayVariationToolStripMenuItem.Click += new EventHandler(this.enableDisplayVariationToolStripMenuItem_Click);
            // 
            // enableMisfireToolStripMenuItem
            // 
            this.enableMisfireToolStripMenuItem.Name = StringResources.LookupString(31236);
            this.enableMisfireToolStripMenuItem.Size = new Size(ConstantTables.GetInt(35), ConstantTables.GetInt(25));
            this.enableMisfireToolStripMenuItem.Text = Resources.ResourceText20();
            this.enableMisfireToolStripMenuItem.Click += new EventHandler(this.enableMisfireToolStripMenuItem_Click);
            // 
            // enableSignalViewToolStripMenuItem
            // 
            this.enableSignalViewToolStripMenuItem.Name = StringResources.LookupString(31472);
            this.enableSignalViewToolStripMenuItem.Size = new Size(ConstantTables.GetInt(35), ConstantTables.GetInt(25));
            this.enableSignalViewToolStripMenuItem.Text = Resources.ResourceText29();
            this.enableSignalViewToolStripMenuItem.Click += new EventHandler(this.enableSignalViewToolStripMenuItem_Click);
            // 
            // enableMinMaxToolStripMenuItem
            // 
            this.enableMinMaxToolStripMenuItem.Name = StringResources.LookupString(31639);
            this.enableMinMaxToolStripMenuItem.Size = new Size(ConstantTables.GetInt(35), ConstantTables.GetInt(25));
            this.enableMinMaxToolStripMenuItem.Text = Resources.ResourceText19();
            this.enableMinMaxToolStripMenuItem.Click += new EventHandler(this.enableMinMaxToolStripMenuItem_Click);
            // 
            // timerUpdateGraphSignal
            // 
            this.timerUpdateGraphSignal.Tick += new EventHandler(this.timerUpdateGraphSignal_Tick);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, ConstantTables.GetFloat(0)));
            this.tableLayoutPanel1.Controls.Add(this.splitContainer, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cylinderSelector, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = StringResources.LookupString(31719);
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, ConstantTables.GetFloat(0)));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(ConstantTables.GetInt(36), ConstantTables.GetInt(37));
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // CylinderBalance
            // 
            this.AutoScaleDimensions = new SizeF(ConstantTables.GetFloat(2), ConstantTables.GetFloat(3));
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = StringResources.LookupString(31655);
            this.Size = new Size(ConstantTables.GetInt(36), ConstantTables.GetInt(37));
            this.contextMenuStrip1.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Marshals itself to the UI thread, then redraws the signal view and rebuilds the bars
        /// from the tracker. A signal-view failure is reported in a message box and does not stop
        /// the bar graph update.
        /// </summary>
        private void UpdateBarGraph()
        {
            if (Control.InvokeRequired)
            {
                Control.Invoke(new MethodInvoker(UpdateBarGraph));
                return;
            }

            try
            {
                UpdateSignalView();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex, true);
                MessageBox.Show(Resources.ResourceText78());
            }

            bool processed = false;
            // The upper limit starts from the extended or normal table value, and the branches
            // below may raise it further.
            barGraphView.AccelRangeY.High = extendedRange ? ConstantTables.GetDouble(11) : ConstantTables.GetDouble(10);
            barGraphView.ShowStats = true;
            barGraphView.Data.Clear();

            CylinderSpec[] cylinders = tracker.GetResults();
            // Bars are drawn only when results exist and there is no warning or warnings are
            // ignored; otherwise processed stays false and the graph shows its cannot-process
            // message.
            if (cylinders != null && (string.IsNullOrEmpty(tracker.GetWarning()) || ignoreWarnings))
            {
                barGraphView.Title.Text = string.Format(Resources.ResourceText50(), Descriptor.Title, cylinders.Length);
                if (displayVariation)
                {
                    for (int cylinder = 0; cylinder < cylinders.Length; cylinder++)
                    {
                        // With the default trigger type cylinders are labelled by characters
                        // offset from a table base code, so index 2 gives the base code plus 2.
                        // With any other trigger type they are numbered from 1.
                        string label = tracker.GetTriggerType() == default
                            ? string.Format(Resources.ResourceText105(), (char)(ConstantTables.GetInt(38) + cylinder))
                            : string.Format(Resources.ResourceText105(), cylinder + 1);
                        // In variation mode the extremes are recorded and drawn only while min/max
                        // display is on.
                        RangeD range = displayMinMax ? minMaxRecorder.CheckAndUpdate(cylinder, cylinders[cylinder].GetCylinder().Average) : null;
                        barGraphView.DisplayMinMax = displayMinMax;
                        if (displayMisfire)
                        {
                            barGraphView.Data.Add(new BarGraphData(cylinders[cylinder].GetCylinder().Average, ConstantTables.GetDouble(12), cylinders[cylinder].GetCylinder().MisfireFactor, (RangeD)cylinders[cylinder].GetCylinder().Variation, label, GetAverageColor(cylinders[cylinder].GetCylinder().Average), GetMisfireColor(cylinders[cylinder].GetCylinder().MisfireFactor), range, cylinders[cylinder].GetCumulativeCount(), cylinders[cylinder].GetMisfireCount()));
                        }
                        else
                        {
                            barGraphView.Data.Add(new BarGraphData(cylinders[cylinder].GetCylinder().Average, (RangeD)cylinders[cylinder].GetCylinder().Variation, label, GetAverageColor(cylinders[cylinder].GetCylinder().Average), range, cylinders[cylinder].GetCumulativeCount(), cylinders[cylinder].GetMisfireCount()));
                        }
                    }
                    processed = true;
                }
                else
                {
                    barGraphView.DisplayMinMax = displayMinMax;
                    if (displayMinMax)
                    {
                        double max = minMaxRecorder.MaxValue;
                        barGraphView.AccelRangeY.High = barGraphView.AccelRangeY.High < max ? max : barGraphView.AccelRangeY.High;
                    }

                    for (int cylinder = 0; cylinder < cylinders.Length; cylinder++)
                    {
                        string label = tracker.GetTriggerType() != default
                            ? Resources.ResourceText105() + StringResources.LookupString(17875) + (cylinder + 1)
                            : Resources.ResourceText105() + StringResources.LookupString(17875) + (char)(ConstantTables.GetInt(38) + cylinder);
                        // This branch records extremes on every update, even with min/max display
                        // off, so switching it on later shows history already collected.
                        RangeD range = minMaxRecorder.CheckAndUpdate(cylinder, cylinders[cylinder].GetCylinder().Average);
                        if (displayMisfire)
                        {
                            // In this branch the misfire bar takes the cylinder's GetAverage
                            // value, while its colour still comes from the misfire factor.
                            float misfire = cylinders[cylinder].GetAverage();
                            barGraphView.Data.Add(new BarGraphData(cylinders[cylinder].GetCylinder().Average, ConstantTables.GetDouble(12), misfire, label, GetAverageColor(cylinders[cylinder].GetCylinder().Average), GetMisfireColor(cylinders[cylinder].GetCylinder().MisfireFactor), range, cylinders[cylinder].GetCumulativeCount(), cylinders[cylinder].GetMisfireCount()));
                        }
                        else
                        {
                            BarGraphData data = new BarGraphData(cylinders[cylinder].GetCylinder().Average, label, GetAverageColor(cylinders[cylinder].GetCylinder().Average), range, cylinders[cylinder].GetCumulativeCount(), cylinders[cylinder].GetMisfireCount());
                            barGraphView.Data.Add(data);
                            // Without misfire bars the upper limit grows to fit the tallest
                            // average, so no bar is clipped.
                            barGraphView.AccelRangeY.High = Math.Max(barGraphView.AccelRangeY.High, cylinders[cylinder].GetCylinder().Average);
                        }
                    }
                    processed = true;
                }
            }

            // RPM, signal level and warning text reach the selector even when no bars could be
            // drawn.
            cylinderSelector.RPMValue = tracker.GetRpm();
            cylinderSelector.SignalQualityMeter = tracker.GetLevel();
            cylinderSelector.Message = tracker.GetWarning();
            cylinderSelector.Refresh();
            barGraphView.ErrorOccurred = !processed;
            if (barGraphView.ErrorOccurred)
            {
                barGraphView.SetCannotProcessDataMessage();
            }
        }

        /// <summary>
        /// Stores both raw results for the signal view and feeds one to the tracker: the battery
        /// result, or the crank-sensor result when the battery result is null.
        /// </summary>
        private void UpdateResults(CylinderBalanceAnalyzeResult batteryResult, CylinderBalanceAnalyzeResult crankSensorResult, bool updateView)
        {
            analysisResult_Battery = batteryResult;
            analysisResult_CrankSensor = crankSensorResult;
            tracker.Analyze(batteryResult ?? crankSensorResult, ignoreWarnings);
            if (updateView)
            {
                UpdateBarGraph();
            }
        }

        /// <summary>
        /// Clears the view and draws the page chosen by triggerChoice from the stored results. Any
        /// exception while building the view is written to the trace and not rethrown.
        /// </summary>
        private void UpdateSignalView()
        {
            try
            {
                signalView.Clear();
                signalView.AutoScale = true;
                CylinderBalanceAnalyzeResult result = analysisResult_Battery ?? analysisResult_CrankSensor;
                resetZoomToolStripMenuItem.Enabled = false;

                // The Slot3 page overlays each cylinder's signal from the tracker on one axis. The
                // first six channels get distinct pens, and the first channel's lower range is
                // pinned to the table value.
                if (triggerChoice == TriggerChoice.Slot3)
                {
                    signalView.Title.Text = Resources.ResourceText9();
                    signalView.LabelX.Text = Resources.ResourceText10();
                    signalView.AxesY.Clear();
                    signalView.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
                    signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleLeft);
                    CylinderSpec[] cylinders = tracker.GetResults();
                    Signal[] signals = new Signal[cylinders.Length];
                    for (int i = 0; i < cylinders.Length; i++)
                    {
                        signals[i] = cylinders[i].GetCylinder().Signal;
                    }

                    signalView.ChannelCount = signals.Length;
                    if (signalView.ChannelCount > 0)
                    {
                        signalView.Channel[0].Pen = Pens.Blue;
                    }
                    if (signalView.ChannelCount > 1)
                    {
                        signalView.Channel[1].Pen = Pens.Red;
                    }
                    if (signalView.ChannelCount > 2)
                    {
                        signalView.Channel[2].Pen = Pens.Yellow;
                    }
                    if (signalView.ChannelCount > 3)
                    {
                        signalView.Channel[3].Pen = Pens.Green;
                    }
                    if (signalView.ChannelCount > 4)
                    {
                        signalView.Channel[4].Pen = Pens.Brown;
                    }
                    if (signalView.ChannelCount > 5)
                    {
                        signalView.Channel[5].Pen = Pens.Violet;
                    }

                    for (int i = 0; i < signals.Length; i++)
                    {
                        signalView.Channel[i].AxisYIndex = 0;
                        signalView.Channel[i].Signal = signals[i];
                    }
                    signalView.Channel[0].RangeY = new RangeD(ConstantTables.GetDouble(9), signalView.Channel[0].RangeY.High);
                }

                // The remaining pages need an analyzer result, so nothing more is drawn without
                // one.
                if (result == null)
                {
                    return;
                }

                // The Slot2 page shows engine speed on the left axis and, for a non-default
                // trigger type, the trigger on the right axis, with a vertical marker at each
                // result time.
                if (triggerChoice == TriggerChoice.Slot2)
                {
                    signalView.Title.Text = Resources.ResourceText11();
                    signalView.LabelX.Text = Resources.ResourceText35();
                    signalView.AxesY.Clear();
                    signalView.AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
                    signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleLeft);
                    signalView.ChannelCount = 2;
                    signalView.Channel[0].Pen = Pens.Black;
                    signalView.Channel[0].AxisYIndex = 0;
                    signalView.Channel[0].AutoScaleY = true;
                    signalView.Channel[0].Signal = result.EngineSpeed;

                    if (triggerType != default(TriggerTypes))
                    {
                        signalView.Channel[1].Pen = Pens.Gray;
                        signalView.Channel[1].AxisYIndex = 1;
                        signalView.Channel[1].AutoScaleY = true;
                        signalView.Channel[1].Signal = result.Trigger;
                    }

                    // A trigger range narrower than the table threshold is widened by the table
                    // margin on both sides so a flat trace stays visible.
                    if (signalView.Channel[1].RangeY.Length < ConstantTables.GetDouble(13))
                    {
                        signalView.Channel[1].RangeY = new RangeD(signalView.Channel[1].RangeY.Low - ConstantTables.GetDouble(14), signalView.Channel[1].RangeY.High + ConstantTables.GetDouble(14));
                    }

                    if (result.Times != null)
                    {
                        foreach (double time in result.Times)
                        {
                            signalView.Marker.Add(new VerticalLine(time));
                        }
                    }
                    return;
                }

                // Only Slot8 remains to draw; any other page is left empty.
                if (triggerChoice != TriggerChoice.Slot8)
                {
                    return;
                }

                // The Slot8 page shows engine speed with markers at the virtual trigger times, and
                // adds the trigger channel only for a non-default trigger type.
                signalView.Title.Text = Resources.ResourceText30();
                signalView.LabelX.Text = Resources.ResourceText35();
                signalView.AxesY.Clear();
                signalView.AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
                signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleLeft);
                signalView.ChannelCount = 2;
                signalView.Channel[0].Pen = Pens.Red;
                signalView.Channel[0].AxisYIndex = 0;
                signalView.Channel[0].AutoScaleY = true;
                signalView.Channel[0].Signal = result.EngineSpeed;

                if (result.VirtualTriggers != null)
                {
                    foreach (double time in result.VirtualTriggers)
                    {
                        signalView.Marker.Add(new VerticalLine(time));
                    }
                }

                if (triggerType == default(TriggerTypes))
                {
                    return;
                }

                signalView.Channel[1].Pen = Pens.Black;
                signalView.Channel[1].AxisYIndex = 1;
                signalView.Channel[1].AutoScaleY = true;
                signalView.Channel[1].Signal = result.Trigger;
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex, true);
            }
        }

        /// <summary>
        /// Runs on the UI thread, invoked from the playback worker when its loop ends.
        /// </summary>
        private void ResetPlayButtonText()
        {
            cylinderSelector.SetPlayButtonText = Resources.ResourceText88();
        }
    }
}
