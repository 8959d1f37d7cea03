/*
 * Runs a cylinder compression test as a plug-in control whose shared state is one
 * CompressionTestArguments object. Cylinder-count buttons, the OEM engine list, the
 * sensor-cylinder selector, the compensation popup and the common options all change that object,
 * and each change ends in UpdateArgsCheckAndUpdateUI. That method writes the values back to the
 * options, restyles the buttons, and starts DoAnalysis on a BackgroundWorker whose completion
 * lands in GetAnalyserResult. A capture starts the converter and blocks in a modal IndicatorForm
 * while the timer runs. DisableConverterAndStopRunningForm ends a capture and must run before
 * loading or saving arguments through FileLoader.
 */
using CylinderCompression.Analyser;
using CylinderCompression.CompensationSettings;
using CylinderCompression.Controls;
using CylinderCompression.Device;
using CylinderCompression.Properties;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.License;
using MelnoZa.Common.Options;
using MelnoZa.Common.Security;
using IgnitionAnalyser.Controls;
using Velbebex;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CylinderCompression
{
    public sealed partial class CompressionTest : HellCatPlugIn
    {
        /// <summary>
        /// Set to true only when an OEM engine list was loaded; FileLoader.Load receives it so that
        /// loading matches the mode the control is in.
        /// </summary>
        private readonly bool useCylinderAsExtraInfoInsteadOfHome;
        /// <summary>
        /// Read from a cylinder-count button after InitializeComponent, so it is that button's
        /// default back colour; unselected buttons return to it.
        /// </summary>
        private readonly Color clrOffColor;
        /// <summary>
        /// Marks the selected cylinder-count button and an active studBtn4, together with
        /// FlatStyle.Flat.
        /// </summary>
        private readonly Color clrOnColor;
        private readonly ToolTip tipHelp;

        /// <summary>
        /// Null when GetOemCars could not read an engine list; a non-null list switches the
        /// constructor into OEM mode.
        /// </summary>
        private readonly List<PreDefinedEngine>? oemCar;
        /// <summary>
        /// Shared state for the UI, the popup and the analyser; SetArguments replaces the whole
        /// object on load, so handlers read this.args each time instead of keeping a copy.
        /// </summary>
        private CompressionTestArguments args;
        /// <summary>
        /// At most one analysis runs at a time; DoAnalysis returns early while this worker is busy.
        /// </summary>
        private BackgroundWorker? analyser;
        /// <summary>
        /// Created fresh by each StartCapture, with its alarm switched by showEngine.
        /// </summary>
        private CompressionMonitor? monitor;
        private CompensationPopupControls ctrlCompensationArgs;
        /// <summary>
        /// Rebuilt on every ActiveScope assignment; it wraps a null scope when the licence check
        /// fails.
        /// </summary>
        private CompressionConverter? converter;
        /// <summary>
        /// True between captures; it decides whether the capture button starts or stops, and
        /// whether a probe change needs handling.
        /// </summary>
        private bool isStopped;
        /// <summary>
        /// Non-null only while a capture's modal indicator is open.
        /// </summary>
        private IndicatorForm? runningForm;

        /// <summary>
        /// Starts from embedded defaults and is overwritten by the selected OEM engine's own limits
        /// in SetValuesBySelectedGa.
        /// </summary>
        private double baseThreshold;
        private double lowThreshold;
        /// <summary>
        /// Pressure unit pushed into the options by UpdateArgsCheckAndUpdateUI; starts as PSI and
        /// follows the unit option once OtionsChanged runs.
        /// </summary>
        private UnitBase runUnit;
        private bool isSplitView;
        /// <summary>
        /// Comes from the ShowEngine option and enables the monitor's alarm at capture start.
        /// </summary>
        private bool showEngine;
        private double veryLowThreshold;
        private Signal1? lastSignal;
        /// <summary>
        /// HasCopyData is true only while this is non-null; it is also handed to the print document
        /// and to view.Update, which may receive null.
        /// </summary>
        private CompressionTestResult? result;
        /// <summary>
        /// Tracks the engine-list selection; when null, starting a capture always shows the message
        /// box first.
        /// </summary>
        private PreDefinedEngine? selectedEngine;

        /// <summary>
        /// Owns the timer and both context menus, so Dispose releases them with it.
        /// </summary>
        private IContainer? components;
        /// <summary>
        /// Enabled only between a successful StartCapture and DisableConverterAndStopRunningForm.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private TableLayoutPanel layoutPanel;
        private CompressionBarGraphView barGraph;
        private SplitContainer mainPanel;
        private TableLayoutPanel topPanel;
        private FlowLayoutPanel topFlowLayoutPanel;
        private Button hlpButton;
        private Button cylinderCountButton2;
        private Button cylinderCountButton3;
        private Button cylinderCountButton4;
        private Button cylinderCountButton5;
        private Button cylinderCountButton6;
        private Button cylinderCountButton7;
        private Label idLabel;
        private Button cylinderCountButton1;
        private ContextMenuStrip mouseMenu;
        private ToolStripMenuItem hidePanelMenuItem;
        private ContextMenuStrip optionsMenu;
        private ToolStripMenuItem autoScaleMenuItem;
        private ToolStripMenuItem splitViewMenuItem;
        private ToolStripMenuItem viewMenuItem;
        private ToolStripMenuItem compressionViewMenuItem;
        private ToolStripMenuItem rpmViewMenuItem;
        private ToolStripMenuItem pressureViewMenuItem;
        /// <summary>
        /// Opens the compensation popup; its look shows whether args.UsePressureSensor is set.
        /// </summary>
        private Button studBtn4;
        private Button analyseButton;
        private SelectFiringOrder firingOrderSelector;
        /// <summary>
        /// Sensor-cylinder selector shown only in OEM mode; index 0 means no sensor cylinder.
        /// </summary>
        private ButtonSelector studBtn10;
        private RpmMeter rpmMeter;
        private CompressionSignalView view;
        /// <summary>
        /// Holds PreDefinedEngine objects added by CreateOemCars, not strings.
        /// </summary>
        private ComboBox selectSensorCyl;
        private Button splittPanel;

        /// <summary>
        /// The order matters: args first, then the controls, then the probes, popup and defaults,
        /// and OEM mode last, because selecting the first engine fires handlers that need
        /// everything else in place.
        /// </summary>
        internal CompressionTest(
            CompressionTestPlugInDescriptor descriptor,
            Property<IConverter>? activeScope)
            : base(descriptor, activeScope)
        {
            // Created before anything else because the compensation popup and
            // UpdateArgsCheckAndUpdateUI both read it.
            this.args = new CompressionTestArguments();

            this.baseThreshold = EmbeddedData.GetDouble(0);
            this.lowThreshold = EmbeddedData.GetDouble(1);
            this.runUnit = StaticUnits.PressurePsi;
            this.veryLowThreshold = EmbeddedData.GetDouble(2);

            // Every control field is null until this runs, so no control may be touched above this
            // line.
            InitializeComponent();

            this.CreateAllowedProbes();
            DoubleBuffered = true;

            // The popup edits this same args instance; SetArguments builds a new popup whenever
            // args is replaced.
            this.ctrlCompensationArgs = new CompensationPopupControls(this.args);
            this.ctrlCompensationArgs.UpdateReady += this.CompensationUpdateReady;

            // With the splitter fixed at distance 0, the signal view's panel is collapsed and only
            // the bar graph shows until split view is toggled on.
            this.analyseButton.Visible = false;
            this.mainPanel.IsSplitterFixed = true;
            this.mainPanel.SplitterDistance = 0;
            this.viewMenuItem.Visible = false;

            this.view.CurrentView = SignalViews.RpmView;
            this.UpdateViewMenuChecks();

            // Taken after InitializeComponent so it holds the button's default colour, not an
            // unset value.
            this.clrOffColor = this.cylinderCountButton2.BackColor;
            this.clrOnColor = Color.Gray;

            Menu = this.CreateAboutToolStripMenuItem();
            this.oemCar = GetOemCars();

            // Pushes the starting values into the options and restyles the buttons before
            // isStopped is marked true.
            this.UpdateArgsCheckAndUpdateUI();
            this.isStopped = true;

            this.UpdateVisibility();
            this.tipHelp = new ToolTip();

            this.tipHelp.SetToolTip(this.cylinderCountButton1, Resources.GetResourceText82() + ResourceStrings.Lookup(19568));
            this.tipHelp.SetToolTip(this.cylinderCountButton2, Resources.GetResourceText82() + ResourceStrings.Lookup(19535));
            this.tipHelp.SetToolTip(this.cylinderCountButton3, Resources.GetResourceText82() + ResourceStrings.Lookup(19583));
            this.tipHelp.SetToolTip(this.cylinderCountButton4, Resources.GetResourceText82() + ResourceStrings.Lookup(19578));
            this.tipHelp.SetToolTip(this.cylinderCountButton5, Resources.GetResourceText82() + ResourceStrings.Lookup(19577));
            this.tipHelp.SetToolTip(this.cylinderCountButton6, Resources.GetResourceText82() + ResourceStrings.Lookup(19572));
            this.tipHelp.SetToolTip(this.cylinderCountButton7, Resources.GetResourceText82() + ResourceStrings.Lookup(19530));
            this.tipHelp.SetToolTip(this.hlpButton, Resources.GetResourceText71());

            // Each Tag holds the cylinder count that CylinderCountSwitch reads back; buttons 6 and
            // 7 use the same embedded indices that UpdateCylinderCountButtons compares against, so
            // the two places must stay in step.
            this.cylinderCountButton1.Tag = 3;
            this.cylinderCountButton2.Tag = 4;
            this.cylinderCountButton3.Tag = 5;
            this.cylinderCountButton4.Tag = 6;
            this.cylinderCountButton5.Tag = 8;
            this.cylinderCountButton6.Tag = EmbeddedData.GetInt32(7);
            this.cylinderCountButton7.Tag = EmbeddedData.GetInt32(8);
            this.useCylinderAsExtraInfoInsteadOfHome = false;

            // OEM mode hides the fixed count buttons and studBtn4, shows the engine list and
            // sensor-cylinder selector, and forces sensor compensation on.
            if (this.oemCar != null)
            {
                this.args.IsOem = true;
                this.cylinderCountButton1.Visible = false;
                this.cylinderCountButton2.Visible = false;
                this.cylinderCountButton3.Visible = false;
                this.cylinderCountButton4.Visible = false;
                this.cylinderCountButton5.Visible = false;
                this.cylinderCountButton6.Visible = false;
                this.cylinderCountButton7.Visible = false;
                this.args.CompensateForSensor = true;
                this.selectSensorCyl.Visible = true;
                // Fills the engine list without selecting anything; SelectFirstEngine below makes
                // the first selection, which fires SetValuesBySelectedGa and copies that engine's
                // data into args.
                this.CreateOemCars();
                this.studBtn4.Visible = false;
                this.studBtn10.Visible = true;
                this.useCylinderAsExtraInfoInsteadOfHome = true;
            }

            // Runs again because OEM mode has just changed which controls are shown.
            this.UpdateVisibility();
            this.SelectFirstEngine();

            // The split-panel button is hidden when the looked-up feature is on; the feature
            // defaults to false, so the button shows.
            this.splittPanel.Visible = !FeaturesLookup.GetInstance().GetFeature<bool>(ResourceStrings.Lookup(19529), false);
        }

        /// <summary>
        /// Gets the control as Winforms UserControl
        /// </summary>
        public override Control Control => this;

        /// <summary>
        /// Returns true if this plugIn supports changing the active scope
        /// </summary>
        public override bool ActiveScopePropertySupported => true;

        /// <summary>
        /// Gets or sets the active scope
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override IConverter? ActiveScope
        {
            set
            {
                // A scope without a licence that reached the HadKey state is replaced by null, so
                // the control keeps working but captures nothing from that scope.
                if ((value != null) && !Licensing.GetLicenseStateAndPromptForKeyIfRequired(this, value, LicensePlugInNames.CylinderCompression, FeaturesLookup.GetInstance()).HasFlag(LicenseState.HadKey))
                {
                    value = null;
                }

                // A converter object is built even for a null value, so converter is non-null
                // after any assignment through this setter.
                this.converter = new CompressionConverter(value);
                this.UpdateVisibility();
            }
        }

        /// <summary>
        /// Gets a bool value which indicates whether Printing is supported
        /// </summary>
        public override bool PrintingSupported => true;

        /// <summary>
        /// Returns True if there is captured plugIn data which can be printed
        /// </summary>
        public override bool HasCapturedData => this.args.CaptureValid;

        /// <summary>
        /// Gets the document to be printed if PrintingSupported returns true
        /// </summary>
        public override HellCatPrintDocument? PrintDocument => this.CreatePrintDocument();

        /// <summary>
        /// Gets a bool value which indicates whether Copy to Clipboard is supported
        /// </summary>
        public override bool CopyToClipboardSupported => true;

        /// <summary>
        /// Returns True if there is data which can be copied
        /// </summary>
        public override bool HasCopyData => this.result != null;

        /// <summary>
        /// Gets a bool value which indicates whether Loading and Saving of data is supported
        /// </summary>
        public override bool LoadAndSaveSupported => true;

        /// <summary>
        /// Called when new preferences have been applied
        /// </summary>
        public override void NewPreferencesAppliedByPreferencesForm() => this.OnOptionsChange(null);

        /// <summary>
        /// If Copy to Clipboard is supported, it copies the plug in data to the clipboard
        /// </summary>
        public override void CopyToClipboard()
        {
            // The bitmap matches the bar graph's current on-screen size; a zero width or height
            // makes the Bitmap constructor throw ArgumentException.
            using (var bmp = new Bitmap(this.barGraph.Size.Width, this.barGraph.Size.Height))
            {
                this.barGraph.DrawToBitmap(bmp, new Rectangle(new Point(0, 0), bmp.Size));
                Clipboard.SetImage(bmp);
            }
        }

        /// <summary>
        /// Loads the plug In data
        /// </summary>
        /// <param name="br">The binary reader</param>
        /// <param name="fileVersion"></param>
        /// <param name="appendedFileDataReader"></param>
        /// <param name="filename"></param>
        /// <param name="loadingProgressWindowsRequirements"></param>
        public override void LoadFromBinaryReader(
            BinaryReader br,
            Version fileVersion,
            AppendedFileDataReader appendedFileDataReader,
            string filename,
            LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            // Stops any running capture first so the converter cannot write into the arguments
            // being replaced.
            this.DisableConverterAndStopRunningForm();

            // SetArguments swaps in the loaded arguments and rebinds the popup; the display reset
            // and full update that follow start an analysis of the loaded data.
            this.SetArguments(FileLoader.Load(br, this.oemCar, this.useCylinderAsExtraInfoInsteadOfHome));
            this.ResetDisplay();
            this.UpdateArgsCheckAndUpdateUI();
        }

        /// <summary>
        /// Saves the plug In data
        /// </summary>
        /// <param name="binaryWriter">The binary writer</param>
        /// <param name="filesToEmbed">Only required if files are meant to be embedded into the saved file</param>
        /// <returns></returns>
        public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter, Dictionary<string, byte[]> filesToEmbed)
        {
            // Stops any capture before writing so args does not change while it is saved;
            // filesToEmbed is never filled.
            this.DisableConverterAndStopRunningForm();

            FileLoader.Save(binaryWriter, this.args);

            return SavePdDataFileResult.NoFilesEmbedded;
        }

        /// <summary>
        /// Called when the velbebex connect probes states are different from what they were when data capturing started
        /// </summary>
        public override void StopCollectingAsConnectedProbesHaveChanged()
        {
            // Nothing to undo when no capture is running.
            if (this.isStopped)
            {
                return;
            }

            // Update the UI
            this.Invoke(this.DisableConverterAndStopRunningForm);

            // Set only after the synchronous Invoke has finished stopping the capture on the UI
            // thread.
            this.ProbeChangeDuringCaptureHandling.IntelligentProbeStatusChangedDuringDataCollection = true;
        }

        /// <summary>
        /// Called when the PlugIn options have been changed
        /// </summary>
        /// <param name="args"></param>
        protected override void OnOptionsChange(EventArgs? args)
        {
            Option o;
            var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null)
            {
                // Set the base threshold input and if it changes update the variable
                if (options.Contains("CompressionBaseThreshold"))
                {
                    // Subscribes to later changes and then calls the handler once at once, so the
                    // current unit is applied now and not only on the next change.
                    o = options.Option("CompressionBaseThreshold");
                    o.Changed += this.OtionsChanged;
                    this.OtionsChanged(o, null);
                }

                // Set cylinder Count
                if (options.Contains("CylinderCount"))
                {
                    // An unboxing cast: the stored value must be a boxed int exactly, or an
                    // InvalidCastException is thrown; the double casts below have the same rule.
                    this.args.CylinderCount = (int)options.Option("CylinderCount").Value;
                }

                // Set Cylinder displacement;
                if (options.Contains("CylinderDisplacement"))
                {
                    this.args.CylinderDisplacement = (double)options.Option("CylinderDisplacement").Value;
                }

                // Set compression ratio
                if (options.Contains("CompressionRatio"))
                {
                    this.args.CompressionRatio = (double)options.Option("CompressionRatio").Value;
                }

                // Set show Engine
                if (options.Contains("ShowEngine"))
                {
                    this.showEngine = (bool)options.Option("ShowEngine").Value;
                }
            }

            // Writes the values just read back into the options and starts a new analysis.
            this.UpdateArgsCheckAndUpdateUI();
        }

        /// <summary>
        /// Gets a list of PreDefinetOems
        /// </summary>
        /// <returns></returns>
        private static List<PreDefinedEngine>? GetOemCars()
        {
            // A Compression.xml in the working directory takes precedence over the embedded
            // resource; a null stream, an ArgumentException, an InvalidOperationException
            // (XmlSerializer reports malformed XML this way) or a root of another type all give
            // null, which leaves the control in non-OEM mode.
            try
            {
                using var xmlStrm = File.Exists("Compression.xml")
                    ? File.OpenRead("Compression.xml")
                    : AppResources.GetResourceStream("Resources.Compression.xml", true);
                if (xmlStrm == null)
                {
                    return null;
                }
                using var xmlRdr = System.Xml.XmlReader.Create(xmlStrm);
                var serializer = new XmlSerializer(typeof(List<PreDefinedEngine>));
                return serializer.Deserialize(xmlRdr) as List<PreDefinedEngine>;
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidOperationException)
            {
            }

            return null;
        }

        /// <summary>
        /// Creates the allowed intelligent probes
        /// </summary>
        private void CreateAllowedProbes()
        {
            // Starts from eight null arguments and then sets channels B to H one by one; channel A
            // gets no call here.
            this.AllowedIntelligentProbes = new AllowedIntelligentProbes(null, null, null, null, null, null, null, null);

            // The feature flag defaults to false, which allows only the PP911 test lead on channel
            // B.
            var allowTestLeads = FeaturesLookup.GetInstance().GetFeature<bool>(ResourceStrings.Lookup(19736), false);
            if (allowTestLeads)
            {
                // With the flag on, channel B accepts every test lead plus the two listed probes.
                IEnumerable<VelbebexConnectProbe> channelBprobes = AllowedIntelligentProbes.AllTestLeadVelbebexConnectProbes.Concat(
                    new[]
                    {
                        VelbebexConnectProbe.TA041Hv15kVInductiveCoupling,
                        VelbebexConnectProbe.TA036Plus300mATransformer,
                    });
                this.AllowedIntelligentProbes.SetAllowedProbesForChannel(ScopeChannelIndex.B, channelBprobes);
            }
            else
            {
                this.AllowedIntelligentProbes.SetAllowedProbesForChannel(ScopeChannelIndex.B, new[] { VelbebexConnectProbe.PP911TestLead });
            }

            // Channels C to H accept any probe.
            this.AllowedIntelligentProbes.AllowAnyProbeOnChannelC();
            this.AllowedIntelligentProbes.AllowAnyProbeOnChannelD();
            this.AllowedIntelligentProbes.AllowAnyProbeOnChannelE();
            this.AllowedIntelligentProbes.AllowAnyProbeOnChannelF();
            this.AllowedIntelligentProbes.AllowAnyProbeOnChannelG();
            this.AllowedIntelligentProbes.AllowAnyProbeOnChannelH();
        }

        /// <summary>
        /// Only restyles studBtn4 to show whether a pressure sensor is in use; nothing is created.
        /// </summary>
        private void CreateMultiplexer()
        {
            this.studBtn4.FlatStyle = this.args.UsePressureSensor ? FlatStyle.Flat : FlatStyle.Standard;
            this.studBtn4.BackColor = this.args.UsePressureSensor ? this.clrOnColor : this.clrOffColor;
        }

        private void CreateOemCars()
        {
            // Cleared first so repeated calls do not add the engines twice; called only after
            // oemCar was found non-null.
            this.selectSensorCyl.Items.Clear();
            foreach (var oemCar in this.oemCar!)
            {
                this.selectSensorCyl.Items.Add(oemCar);
            }
        }

        /// <summary>
        /// Leaves an existing selection alone and does nothing on an empty list; setting
        /// SelectedIndex raises SelectedIndexChanged and so runs SetValuesBySelectedGa.
        /// </summary>
        private void SelectFirstEngine()
        {
            if (this.selectSensorCyl.SelectedIndex < 0)
            {
                if (this.selectSensorCyl.Items.Count > 0)
                {
                    this.selectSensorCyl.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Replaces args, selects the engine whose number matches the loaded OemSelectionNumber,
        /// and rebinds the popup to the new args.
        /// </summary>
        private void SetArguments(CompressionTestArguments args)
        {
            this.args = args;
            if (this.oemCar != null)
            {
                var engine = this.oemCar.FirstOrDefault(this.IsOemFound);
                if (engine != null)
                {
                    // If this changes the selection, SetValuesBySelectedGa runs and copies that
                    // engine's settings over the newly loaded args.
                    this.selectSensorCyl.SelectedItem = engine;
                }
            }

            // Detached before replacement so the old popup, still bound to the old args, can no
            // longer trigger updates.
            this.ctrlCompensationArgs.UpdateReady -= this.CompensationUpdateReady;
            this.ctrlCompensationArgs = new CompensationPopupControls(this.args);
            this.ctrlCompensationArgs.UpdateReady += this.CompensationUpdateReady;
        }

        /// <summary>
        /// Reads the unit option, stores its base unit and resynchronises; the cast throws if the
        /// option does not hold a Unit.
        /// </summary>
        private void OtionsChanged(object? sender, EventArgs? e)
        {
            var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
            this.runUnit = ((Unit)options.Option(ResourceStrings.Lookup(19789)).Value).Base;
            this.UpdateArgsCheckAndUpdateUI();
        }

        /// <summary>
        /// Common path for every arguments change: it writes unit, count, displacement and ratio
        /// only into options that exist, then restyles the buttons and studBtn4, refills the sensor
        /// selector, posts a status message and requests an analysis.
        /// </summary>
        private void UpdateArgsCheckAndUpdateUI()
        {
            var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null)
            {
                if (options.Contains(ResourceStrings.Lookup(19807)))
                {
                    options.Option(ResourceStrings.Lookup(19807)).Value = this.runUnit;
                }

                if (options.Contains(ResourceStrings.Lookup(19793)))
                {
                    options.Option(ResourceStrings.Lookup(19793)).Value = this.args.CylinderCount;
                }

                if (options.Contains(ResourceStrings.Lookup(19890)))
                {
                    options.Option(ResourceStrings.Lookup(19890)).Value = this.args.CylinderDisplacement;
                }

                if (options.Contains(ResourceStrings.Lookup(19950)))
                {
                    options.Option(ResourceStrings.Lookup(19950)).Value = this.args.CompressionRatio;
                }
            }

            this.UpdateCylinderCountButtons();
            this.CreateMultiplexer();
            this.FillSensorCylinders();
            this.ShowMessageOnApplicationsStatusBar(Resources.GetResourceText50());
            this.DoAnalysis();
        }

        /// <summary>
        /// Highlights the one button whose count equals CylinderCount, for example 6 makes button 4
        /// flat and gray and resets all the others; a count that matches no button leaves none
        /// highlighted.
        /// </summary>
        private void UpdateCylinderCountButtons()
        {
            this.cylinderCountButton1.FlatStyle = this.args.CylinderCount == 3 ? FlatStyle.Flat : FlatStyle.Standard;
            this.cylinderCountButton1.BackColor = this.args.CylinderCount == 3 ? this.clrOnColor : this.clrOffColor;
            this.cylinderCountButton2.FlatStyle = this.args.CylinderCount == 4 ? FlatStyle.Flat : FlatStyle.Standard;
            this.cylinderCountButton2.BackColor = this.args.CylinderCount == 4 ? this.clrOnColor : this.clrOffColor;
            this.cylinderCountButton3.FlatStyle = this.args.CylinderCount == 5 ? FlatStyle.Flat : FlatStyle.Standard;
            this.cylinderCountButton3.BackColor = this.args.CylinderCount == 5 ? this.clrOnColor : this.clrOffColor;
            this.cylinderCountButton4.FlatStyle = this.args.CylinderCount == 6 ? FlatStyle.Flat : FlatStyle.Standard;
            this.cylinderCountButton4.BackColor = this.args.CylinderCount == 6 ? this.clrOnColor : this.clrOffColor;
            this.cylinderCountButton5.FlatStyle = this.args.CylinderCount == 8 ? FlatStyle.Flat : FlatStyle.Standard;
            this.cylinderCountButton5.BackColor = this.args.CylinderCount == 8 ? this.clrOnColor : this.clrOffColor;
            this.cylinderCountButton6.FlatStyle = this.args.CylinderCount == EmbeddedData.GetInt32(7) ? FlatStyle.Flat : FlatStyle.Standard;
            this.cylinderCountButton6.BackColor = this.args.CylinderCount == EmbeddedData.GetInt32(7) ? this.clrOnColor : this.clrOffColor;
            this.cylinderCountButton7.FlatStyle = this.args.CylinderCount == EmbeddedData.GetInt32(8) ? FlatStyle.Flat : FlatStyle.Standard;
            this.cylinderCountButton7.BackColor = this.args.CylinderCount == EmbeddedData.GetInt32(8) ? this.clrOnColor : this.clrOffColor;
        }

        /// <summary>
        /// Returns null until channel A holds data; result may still be null here while an analysis
        /// is pending.
        /// </summary>
        private CompressionPrintDocument? CreatePrintDocument()
        {
            if (this.args.ChannelA != null)
            {
                return new CompressionPrintDocument(this.result, this.barGraph);
            }

            return null;
        }

        /// <summary>
        /// Checks from the highest limit downward and returns the first band reached: with
        /// lowThreshold 100 and veryLowThreshold 80, a value of 90 that is below the first fixed
        /// limit gives yellow and 70 gives red; NaN fails every comparison and gives red.
        /// </summary>
        private Color GetBarColor(double value)
        {
            if (value >= EmbeddedData.GetDouble(7))
            {
                return Color.FromArgb(EmbeddedData.GetInt32(13), 0, EmbeddedData.GetInt32(14), 0);
            }

            if (value >= this.lowThreshold)
            {
                return Color.FromArgb(EmbeddedData.GetInt32(13), 0, EmbeddedData.GetInt32(14), 0);
            }

            if (value >= this.veryLowThreshold)
            {
                return Color.Yellow;
            }

            return Color.Red;
        }

        /// <summary>
        /// Exactly one view item is checked, the one matching view.CurrentView.
        /// </summary>
        private void UpdateViewMenuChecks()
        {
            this.rpmViewMenuItem.Checked = this.view.CurrentView == SignalViews.RpmView;
            this.pressureViewMenuItem.Checked = this.view.CurrentView == SignalViews.PressureView;
            this.compressionViewMenuItem.Checked = this.view.CurrentView == SignalViews.CompressionView;
        }

        /// <summary>
        /// Starts the converter and a new monitor, then blocks in a modal indicator until the
        /// capture ends; when converter is null only UpdateVisibility runs.
        /// </summary>
        private void StartCapture()
        {
            if (this.converter != null)
            {
                try
                {
                    var monitor = new CompressionMonitor(EmbeddedData.GetDouble(4));
                    monitor.SetAlarmEnabled(this.showEngine);
                    this.monitor = monitor;

                    this.converter.Start();

                    // In the RPM view the plot is reset to one channel on one left Y axis with no
                    // signal and no markers, ready for live data.
                    if (this.view.CurrentView == SignalViews.RpmView)
                    {
                        this.lastSignal = null;
                        this.view.Title.Text = Resources.GetResourceText19();
                        this.view.LabelX.Text = Resources.GetResourceText28();
                        this.view.AxesY.Clear();
                        this.view.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, (ContentAlignment)EmbeddedData.GetInt32(27));
                        this.view.ChannelCount = 1;
                        this.view.Channel[0].AxisYIndex = 0;
                        this.view.Channel[0].Pen = Pens.Black;
                        this.view.Channel[0].Signal = null;
                        this.view.Marker.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // A failed start is logged and shown, and ChannelA is cleared; the early
                    // return leaves isStopped true and skips UpdateVisibility.
                    Tracer.WriteError(Resources.GetResourceText55(), "", true, ResourceStrings.Lookup(20151), ResourceStrings.Lookup(20145), EmbeddedData.GetInt32(28));
                    Tracer.WriteException(ex, true);
                    MessageBox.Show(this, Resources.GetResourceText55(), Descriptor.Name, MessageBoxButtons.OK, (MessageBoxIcon)EmbeddedData.GetInt32(29));
                    this.args.ChannelA = null;
                    return;
                }

                // Both channels are cleared so data from the previous capture cannot be analysed
                // with the new one.
                this.args.ChannelA = null;
                this.args.ChannelB = null;
                this.isStopped = false;
                this.runningForm = new IndicatorForm();
                this.runningForm.Cancel += this.RunningFormCancelled;
                // Centres the indicator on the parent form: a parent at Left 100 and 800 wide with
                // a 200-wide form gives 100 + 300 = 400.
                this.runningForm.Left = this.ParentForm.Left + ((this.ParentForm.Width - this.runningForm.Width) / 2);
                this.runningForm.Top = this.ParentForm.Top + ((this.ParentForm.Height - this.runningForm.Height) / 2);
                this.timer.Enabled = true;
                // ShowDialog blocks here but keeps pumping messages, so timer ticks still run; it
                // returns once the form is closed, for example by
                // DisableConverterAndStopRunningForm.
                this.runningForm.ShowDialog(this.ParentForm);
            }

            this.UpdateVisibility();
        }

        /// <summary>
        /// The Cancel button on the modal indicator stops the capture and posts a status message.
        /// </summary>
        private void RunningFormCancelled(object? sender, EventArgs e)
        {
            this.DisableConverterAndStopRunningForm();
            this.ShowMessageOnApplicationsStatusBar(Resources.GetResourceText72());
        }

        /// <summary>
        /// Safe to call repeatedly: the timer stops first so no tick runs during teardown, and the
        /// form part is skipped once runningForm is null.
        /// </summary>
        private void DisableConverterAndStopRunningForm()
        {
            this.timer.Enabled = false;
            if (this.runningForm != null)
            {
                this.runningForm.Close();
                this.runningForm.Dispose();
                this.runningForm = null;
                // Processes pending messages so the closed modal loop in StartCapture can unwind
                // before the converter is stopped.
                Application.DoEvents();
            }
            this.converter?.Stop();
            this.isStopped = true;
            this.UpdateVisibility();
        }

        /// <summary>
        /// Does nothing without channel A data; a request that arrives while the worker is busy is
        /// dropped, not queued.
        /// </summary>
        private void DoAnalysis()
        {
            if ((this.args.ChannelA == null) || (this.analyser is { IsBusy: true }))
            {
                return;
            }

            if (this.analyser != null)
            {
                // The old worker's handler is removed so only the newest worker reports results.
                this.analyser.RunWorkerCompleted -= this.GetAnalyserResult;
            }

            this.analyser = new CompressionAnalysisBackgroundWorker();
            this.analyser.RunWorkerCompleted += this.GetAnalyserResult;
            // The worker receives the live args object, not a copy.
            this.analyser.RunWorkerAsync(this.args);
        }

        /// <summary>
        /// Builds one error message from the worker's errors and then hands its result to the bar
        /// graph unless the run was cancelled; errors alone do not stop the graph update.
        /// </summary>
        private void GetAnalyserResult(object? sender, RunWorkerCompletedEventArgs e)
        {
            var str = string.Empty;
            if (e.Result is not CompressionAnalysisBackgroundWorker analyser)
            {
                return;
            }

            if (analyser.Errors.Count > 0)
            {
                Tracer.WriteInfo($"{ResourceStrings.Lookup(20254)}{e.Error}", "", true, false, ResourceStrings.Lookup(20209), ResourceStrings.Lookup(20190), EmbeddedData.GetInt32(31));
                this.ShowMessageOnApplicationsStatusBar(Resources.GetResourceText52());

                // Each UserException adds one line and an RPMTooHighException that is a
                // UserException adds a second; any other exception replaces the whole text with
                // one message and ends the loop. Two user errors, the second RPM-too-high, give
                // three lines.
                foreach (var ex in analyser.Errors)
                {
                    if (ex is UserException)
                    {
                        str = str + Resources.GetResourceText33() + Environment.NewLine;
                        if (ex is RPMTooHighException)
                        {
                            str = str + Resources.GetResourceText42() + Environment.NewLine;
                        }
                    }
                    else
                    {
                        str = Resources.GetResourceText35();
                        break;
                    }
                }

                MessageBox.Show(this, str, Resources.GetResourceText52());
            }

            if (!e.Cancelled)
            {
                this.BarGraphAnalysisComplete(analyser.Result);
            }
        }

        /// <summary>
        /// Reads the count from the clicked button's Tag; a click on the count already selected is
        /// ignored, so no analysis is requested.
        /// </summary>
        private void CylinderCountSwitch(object? sender, EventArgs e)
        {
            if (sender is not Button button)
            {
                return;
            }

            if (this.args.CylinderCount == (int)button.Tag)
            {
                return;
            }

            this.args.CylinderCount = (int)button.Tag;
            this.UpdateArgsCheckAndUpdateUI();
        }

        /// <summary>
        /// Toggles the capture: when stopped it may prompt, resets the display and starts
        /// (returning only after the modal indicator closes); otherwise it stops the capture.
        /// </summary>
        private void CaptureButtonClicked(object? sender, EventArgs e)
        {
            if (this.isStopped)
            {
                if ((this.selectedEngine == null) || !this.selectedEngine.DontPromptForThrottle)
                {
                    MessageBox.Show(this, Resources.GetResourceText97(), Resources.GetResourceText34(), MessageBoxButtons.OK, (MessageBoxIcon)EmbeddedData.GetInt32(27));
                }

                this.ResetDisplay();
                this.StartCapture();
                return;
            }

            this.DisableConverterAndStopRunningForm();
            this.ShowMessageOnApplicationsStatusBar(Resources.GetResourceText69());
        }

        /// <summary>
        /// Builds the plug-in's Menu item, which opens the compensation popup through
        /// CompensationMenuItemClicked; an info trace is written first.
        /// </summary>
        private ToolStripMenuItem CreateAboutToolStripMenuItem()
        {
            Tracer.WriteInfo(ResourceStrings.Lookup(20322), "", true, false, ResourceStrings.Lookup(20295), ResourceStrings.Lookup(20314), EmbeddedData.GetInt32(32));
            return new ToolStripMenuItem(Resources.GetResourceText16(), null, this.CompensationMenuItemClicked);
        }

        /// <summary>
        /// A running capture is stopped before the popup opens, which is anchored at studBtn4.
        /// </summary>
        private void CompensationMenuItemClicked(object? sender, EventArgs e)
        {
            if (!this.isStopped)
            {
                this.DisableConverterAndStopRunningForm();
                this.ShowMessageOnApplicationsStatusBar(Resources.GetResourceText69());
            }

            this.CompensationButtonClicked(this.studBtn4, e);
        }

        /// <summary>
        /// Zooming leaves auto-scale, so the item that restores it becomes available.
        /// </summary>
        private void ViewMouseZoomed(object? sender, EventArgs e)
        {
            this.autoScaleMenuItem.Enabled = true;
        }

        /// <summary>
        /// Turns auto-scale back on and disables the item until the next zoom.
        /// </summary>
        private void AutoScaleMenuItemClicked(object? sender, EventArgs e)
        {
            this.view.AutoScale = true;
            this.autoScaleMenuItem.Enabled = false;
        }

        /// <summary>
        /// Changes only when the view differs, then redraws from the current result, which may be
        /// null; the two handlers below follow the same pattern.
        /// </summary>
        private void RpmViewMenuItemClicked(object? sender, EventArgs e)
        {
            if (this.view.CurrentView != SignalViews.RpmView)
            {
                this.view.CurrentView = SignalViews.RpmView;
                this.UpdateViewMenuChecks();
                this.view.Update(this.result);
            }
        }

        private void PressureViewMenuItemClicked(object? sender, EventArgs e)
        {
            if (this.view.CurrentView != SignalViews.PressureView)
            {
                this.view.CurrentView = SignalViews.PressureView;
                this.UpdateViewMenuChecks();
                this.view.Update(this.result);
            }
        }

        private void CompressionViewMenuItemClicked(object? sender, EventArgs e)
        {
            if (this.view.CurrentView != SignalViews.CompressionView)
            {
                this.view.CurrentView = SignalViews.CompressionView;
                this.UpdateViewMenuChecks();
                this.view.Update(this.result);
            }
        }

        /// <summary>
        /// Clicking the label can only open split view, never close it.
        /// </summary>
        private void IdLabelClicked(object? sender, EventArgs e)
        {
            if (!this.isSplitView)
            {
                this.ToggleSplitView(null, null);
            }
        }

        /// <summary>
        /// Forces the RPM view before toggling split view.
        /// </summary>
        private void SplittPanelClicked(object? sender, EventArgs e)
        {
            this.RpmViewMenuItemClicked(null, EventArgs.Empty);
            this.ToggleSplitView(null, EventArgs.Empty);
        }

        /// <summary>
        /// In split view the splitter can move and starts at half the height (400 gives 200) and
        /// the top row gets a fixed height; otherwise the signal panel collapses to 0 and the row
        /// sizes to fit.
        /// </summary>
        private void ToggleSplitView(object? sender, EventArgs? e)
        {
            this.isSplitView = !this.isSplitView;
            this.hidePanelMenuItem.Checked = this.isSplitView;
            this.mainPanel.IsSplitterFixed = !this.isSplitView;
            this.mainPanel.SplitterDistance = this.isSplitView ? this.mainPanel.Height / 2 : 0;
            this.layoutPanel.RowStyles[0] = this.isSplitView
                ? new RowStyle(SizeType.Absolute, EmbeddedData.GetSingle(0))
                : new RowStyle(SizeType.AutoSize);
        }

        /// <summary>
        /// The popup is given the current cylinder count; senders that are not Buttons are ignored.
        /// </summary>
        private void CompensationButtonClicked(object? sender, EventArgs e)
        {
            if (sender is Button button)
            {
                this.ctrlCompensationArgs.Show(button, this.args.CylinderCount);
            }
        }

        /// <summary>
        /// A confirmed popup edit runs the full update and a new analysis.
        /// </summary>
        private void CompensationUpdateReady(object? sender, EventArgs e) => this.UpdateArgsCheckAndUpdateUI();

        /// <summary>
        /// Entry 0 stands for no sensor cylinder, followed by one entry per cylinder numbered from
        /// 1; the selected index is SensorCylinder + 1, so 4 cylinders with SensorCylinder 2 give
        /// five items with index 3 selected, and -1 selects entry 0.
        /// </summary>
        private void FillSensorCylinders()
        {
            this.studBtn10.Items.Clear();
            this.studBtn10.Items.Add(ResourceStrings.Lookup(20378));
            for (var i = 0; i < this.args.CylinderCount; i++)
            {
                this.studBtn10.Items.Add(string.Format(ResourceStrings.Lookup(20371), i + 1));
            }

            this.studBtn10.SelectedIndex = this.args.SensorCylinder + 1;
        }

        /// <summary>
        /// The analyse button only requests a new analysis of the current arguments.
        /// </summary>
        private void LoadOemXml(object? sender, EventArgs e) => this.DoAnalysis();

        /// <summary>
        /// Copies the selected engine's settings into args and the thresholds, and runs the full
        /// update only when at least one compared value changed.
        /// </summary>
        private void SetValuesBySelectedGa(object? sender, EventArgs e)
        {
            this.selectedEngine = this.selectSensorCyl.SelectedItem as PreDefinedEngine;
            this.args.IsOem = this.selectedEngine != null;
            if (this.selectedEngine == null)
            {
                return;
            }

            // Number, fudge factor and the two options below are written without setting changed,
            // so on their own they trigger no new analysis.
            this.args.OemSelectionNumber = this.selectedEngine.Number;
            this.args.FudgeFactor = this.selectedEngine.FudgeFactor;
            Tracer.WriteInfo(ResourceStrings.Lookup(20440) + this.selectedEngine.Name, "", true, false, ResourceStrings.Lookup(18479), ResourceStrings.Lookup(18435), EmbeddedData.GetInt32(33));

            var changed = false;
            var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
            options.Option(ResourceStrings.Lookup(20459)).Value = ResourceStrings.Lookup(20471);
            options.Option(ResourceStrings.Lookup(20428)).Value = this.selectedEngine.Name;

            if (this.args.CylinderCount != this.selectedEngine.CylinderCount)
            {
                this.args.CylinderCount = this.selectedEngine.CylinderCount;
                // Reducing the count clamps the sensor cylinder: an engine with 4 cylinders and
                // SensorCylinder 5 gives 3.
                var lastCylinder = this.args.CylinderCount - 1;
                if (this.args.SensorCylinder > lastCylinder)
                {
                    this.args.SensorCylinder = lastCylinder;
                }

                changed = true;
            }

            if (this.args.CompressionRatio != this.selectedEngine.CompressionRatio)
            {
                this.args.CompressionRatio = this.selectedEngine.CompressionRatio;
                changed = true;
            }

            if (this.args.CylinderDisplacement != this.selectedEngine.Displacement)
            {
                this.args.CylinderDisplacement = this.selectedEngine.Displacement;
                changed = true;
            }

            if (this.baseThreshold != this.selectedEngine.AbsoluteBaseThreshold)
            {
                this.baseThreshold = this.selectedEngine.AbsoluteBaseThreshold;
                changed = true;
            }

            if (this.args.SensorVolume != this.selectedEngine.SensorVolume)
            {
                this.args.SensorVolume = this.selectedEngine.SensorVolume;
                changed = true;
            }

            if (this.lowThreshold != this.selectedEngine.LowThreshold)
            {
                this.lowThreshold = this.selectedEngine.LowThreshold;
                changed = true;
            }

            if (this.veryLowThreshold != this.selectedEngine.VeryLowThreshold)
            {
                this.veryLowThreshold = this.selectedEngine.VeryLowThreshold;
                changed = true;
            }

            // Compared by reference, so another firing-order object with the same order still
            // counts as a change.
            if (!ReferenceEquals(this.args.FiringOrder, this.selectedEngine.FireOrder))
            {
                this.args.FiringOrder = this.selectedEngine.FireOrder;
                changed = true;
            }

            if (changed)
            {
                this.UpdateArgsCheckAndUpdateUI();
            }
        }

        /// <summary>
        /// Acts only in OEM mode, where the selector is visible; index 0 gives -1 and turns the
        /// pressure sensor off, and index 3 selects cylinder 2 counted from 0 and turns it on.
        /// </summary>
        private void SensorCylinderSwitch(object? sender, EventArgs e)
        {
            if (!this.studBtn10.Visible)
            {
                return;
            }

            this.args.SensorCylinder = this.studBtn10.SelectedIndex - 1;
            this.args.UsePressureSensor = this.args.SensorCylinder >= 0;
            this.UpdateArgsCheckAndUpdateUI();
        }

        private void SplitViewMenuItemClicked(object? sender, EventArgs e) => this.ToggleSplitView(null, EventArgs.Empty);

        /// <summary>
        /// Disposing components also releases the timer and the two context menus it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls in a three-row layout: split button in row 0, signal view above bar
        /// graph in row 1, buttons in row 2. It wires hlpButton to CaptureButtonClicked,
        /// analyseButton to LoadOemXml, studBtn4 to the compensation popup, the count buttons to
        /// CylinderCountSwitch, the engine list to SetValuesBySelectedGa and the sensor selector to
        /// SensorCylinderSwitch. The view carries the options menu and the bar graph the split-view
        /// menu. The sensor selector, engine list and firing-order selector start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();

            var grid = new Grid();
            var rangeX = new RangeD();
            var rangeY = new RangeD();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.optionsMenu = new ContextMenuStrip(this.components);
            this.autoScaleMenuItem = new ToolStripMenuItem();
            this.splitViewMenuItem = new ToolStripMenuItem();
            this.viewMenuItem = new ToolStripMenuItem();
            this.rpmViewMenuItem = new ToolStripMenuItem();
            this.pressureViewMenuItem = new ToolStripMenuItem();
            this.compressionViewMenuItem = new ToolStripMenuItem();
            this.mouseMenu = new ContextMenuStrip(this.components);
            this.hidePanelMenuItem = new ToolStripMenuItem();
            this.layoutPanel = new TableLayoutPanel();
            this.mainPanel = new SplitContainer();
            this.topPanel = new TableLayoutPanel();
            this.topFlowLayoutPanel = new FlowLayoutPanel();
            this.hlpButton = new Button();
            this.analyseButton = new Button();
            this.studBtn4 = new Button();
            this.cylinderCountButton1 = new Button();
            this.cylinderCountButton2 = new Button();
            this.cylinderCountButton3 = new Button();
            this.cylinderCountButton4 = new Button();
            this.cylinderCountButton5 = new Button();
            this.cylinderCountButton6 = new Button();
            this.cylinderCountButton7 = new Button();
            this.studBtn10 = new ButtonSelector();
            this.selectSensorCyl = new ComboBox();
            this.firingOrderSelector = new SelectFiringOrder();
            this.rpmMeter = new RpmMeter();
            this.idLabel = new Label();
            this.splittPanel = new Button();
            this.view = new CompressionSignalView();
            this.barGraph = new CompressionBarGraphView();
            this.optionsMenu.SuspendLayout();
            this.mouseMenu.SuspendLayout();
            this.layoutPanel.SuspendLayout();
            ((ISupportInitialize)this.mainPanel).BeginInit();
            this.mainPanel.Panel1.SuspendLayout();
            this.mainPanel.Panel2.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.topFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // timer
            //
            this.timer.Tick += this.TimerTick;
            //
            // optionsMenu
            //
            this.optionsMenu.Items.AddRange(new ToolStripItem[]
            {
                this.autoScaleMenuItem,
                this.splitViewMenuItem,
                this.viewMenuItem,
            });
            this.optionsMenu.Name = ResourceStrings.Lookup(18821);
            this.optionsMenu.Size = new Size(EmbeddedData.GetInt32(34), 48);
            //
            // splitViewMenuItem
            //
            this.splitViewMenuItem.Enabled = true;
            this.splitViewMenuItem.Name = ResourceStrings.Lookup(18857);
            this.splitViewMenuItem.Size = new Size(EmbeddedData.GetInt32(36), EmbeddedData.GetInt32(37));
            this.splitViewMenuItem.Text = Resources.GetResourceText05();
            this.splitViewMenuItem.Click += this.SplitViewMenuItemClicked;
            //
            // autoScaleMenuItem
            //
            this.autoScaleMenuItem.Enabled = false;
            this.autoScaleMenuItem.Name = ResourceStrings.Lookup(18870);
            this.autoScaleMenuItem.Size = new Size(EmbeddedData.GetInt32(36), EmbeddedData.GetInt32(37));
            this.autoScaleMenuItem.Text = Resources.GetResourceText30();
            this.autoScaleMenuItem.Click += this.AutoScaleMenuItemClicked;
            //
            // viewMenuItem
            //
            this.viewMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.rpmViewMenuItem,
                this.pressureViewMenuItem,
                this.compressionViewMenuItem,
            });
            this.viewMenuItem.Name = ResourceStrings.Lookup(19029);
            this.viewMenuItem.Size = new Size(EmbeddedData.GetInt32(36), EmbeddedData.GetInt32(37));
            this.viewMenuItem.Text = Resources.GetResourceText29();
            //
            // rpmViewMenuItem
            //
            this.rpmViewMenuItem.Name = ResourceStrings.Lookup(19109);
            this.rpmViewMenuItem.Size = new Size(EmbeddedData.GetInt32(38), EmbeddedData.GetInt32(37));
            this.rpmViewMenuItem.Text = Resources.GetResourceText18();
            this.rpmViewMenuItem.Click += this.RpmViewMenuItemClicked;
            //
            // pressureViewMenuItem
            //
            this.pressureViewMenuItem.Name = ResourceStrings.Lookup(19120);
            this.pressureViewMenuItem.Size = new Size(EmbeddedData.GetInt32(38), EmbeddedData.GetInt32(37));
            this.pressureViewMenuItem.Text = Resources.GetResourceText15();
            this.pressureViewMenuItem.Click += this.PressureViewMenuItemClicked;
            //
            // compressionViewMenuItem
            //
            this.compressionViewMenuItem.Name = ResourceStrings.Lookup(19096);
            this.compressionViewMenuItem.Size = new Size(EmbeddedData.GetInt32(38), EmbeddedData.GetInt32(37));
            this.compressionViewMenuItem.Text = Resources.GetResourceText04();
            this.compressionViewMenuItem.Click += this.CompressionViewMenuItemClicked;
            //
            // mouseMenu
            //
            this.mouseMenu.Items.AddRange(new ToolStripItem[]
            {
                this.hidePanelMenuItem,
            });
            this.mouseMenu.Name = ResourceStrings.Lookup(18682);
            this.mouseMenu.Size = new Size(EmbeddedData.GetInt32(39), EmbeddedData.GetInt32(40));
            //
            // hidePanelMenuItem
            //
            this.hidePanelMenuItem.Name = ResourceStrings.Lookup(18636);
            this.hidePanelMenuItem.Size = new Size(EmbeddedData.GetInt32(41), EmbeddedData.GetInt32(37));
            this.hidePanelMenuItem.Text = Resources.GetResourceText24();
            this.hidePanelMenuItem.Click += this.ToggleSplitView;
            //
            // layoutPanel
            //
            this.layoutPanel.Anchor = (AnchorStyles)EmbeddedData.GetInt32(42);
            this.layoutPanel.ColumnCount = 1;
            this.layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, EmbeddedData.GetSingle(1)));
            this.layoutPanel.Controls.Add(this.mainPanel, 0, 1);
            this.layoutPanel.Controls.Add(this.topPanel, 0, 2);
            this.layoutPanel.Controls.Add(this.splittPanel, 0, 0);
            this.layoutPanel.Location = new Point(0, 0);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.RowCount = 3;
            this.layoutPanel.RowStyles.Add(new RowStyle());
            this.layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, EmbeddedData.GetSingle(1)));
            this.layoutPanel.RowStyles.Add(new RowStyle());
            this.layoutPanel.Size = new Size(EmbeddedData.GetInt32(43), EmbeddedData.GetInt32(44));
            this.layoutPanel.TabIndex = 2;
            //
            // mainPanel
            //
            this.mainPanel.Anchor = (AnchorStyles)EmbeddedData.GetInt32(42);
            this.mainPanel.Location = new Point(3, EmbeddedData.GetInt32(45));
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.mainPanel.Panel1.Controls.Add(this.view);
            this.mainPanel.Panel1MinSize = 0;
            this.mainPanel.Panel2.Controls.Add(this.barGraph);
            this.mainPanel.Size = new Size(EmbeddedData.GetInt32(46), EmbeddedData.GetInt32(47));
            this.mainPanel.SplitterDistance = EmbeddedData.GetInt32(48);
            this.mainPanel.TabIndex = 6;
            //
            // topPanel
            //
            this.topPanel.ColumnCount = 2;
            this.topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, EmbeddedData.GetSingle(1)));
            this.topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, EmbeddedData.GetSingle(2)));
            this.topPanel.Controls.Add(this.topFlowLayoutPanel, 0, 0);
            this.topPanel.Controls.Add(this.idLabel, 1, 0);
            this.topPanel.Dock = DockStyle.Fill;
            this.topPanel.Location = new Point(0, EmbeddedData.GetInt32(49));
            this.topPanel.Margin = new Padding(0);
            this.topPanel.Name = "topPanel";
            this.topPanel.RowCount = 1;
            this.topPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, EmbeddedData.GetSingle(3)));
            this.topPanel.Size = new Size(EmbeddedData.GetInt32(43), 81);
            this.topPanel.TabIndex = EmbeddedData.GetInt32(22);
            //
            // topFlowLayoutPanel
            //
            this.topFlowLayoutPanel.AutoSize = true;
            this.topFlowLayoutPanel.Controls.Add(this.hlpButton);
            this.topFlowLayoutPanel.Controls.Add(this.analyseButton);
            this.topFlowLayoutPanel.Controls.Add(this.studBtn4);
            this.topFlowLayoutPanel.Controls.Add(this.cylinderCountButton1);
            this.topFlowLayoutPanel.Controls.Add(this.cylinderCountButton2);
            this.topFlowLayoutPanel.Controls.Add(this.cylinderCountButton3);
            this.topFlowLayoutPanel.Controls.Add(this.cylinderCountButton4);
            this.topFlowLayoutPanel.Controls.Add(this.cylinderCountButton5);
            this.topFlowLayoutPanel.Controls.Add(this.cylinderCountButton6);
            this.topFlowLayoutPanel.Controls.Add(this.cylinderCountButton7);
            this.topFlowLayoutPanel.Controls.Add(this.studBtn10);
            this.topFlowLayoutPanel.Controls.Add(this.selectSensorCyl);
            this.topFlowLayoutPanel.Controls.Add(this.firingOrderSelector);
            this.topFlowLayoutPanel.Controls.Add(this.rpmMeter);
            this.topFlowLayoutPanel.Location = new Point(0, 0);
            this.topFlowLayoutPanel.Margin = new Padding(0);
            this.topFlowLayoutPanel.Name = ResourceStrings.Lookup(18841);
            this.topFlowLayoutPanel.Size = new Size(EmbeddedData.GetInt32(47), 74);
            this.topFlowLayoutPanel.TabIndex = 6;
            //
            // hlpButton
            //
            this.hlpButton.ImeMode = ImeMode.NoControl;
            this.hlpButton.Location = new Point(3, 3);
            this.hlpButton.Name = "hlpButton";
            this.hlpButton.Size = new Size(EmbeddedData.GetInt32(27), 30);
            this.hlpButton.TabIndex = 0;
            this.hlpButton.Text = Resources.GetResourceText26();
            this.hlpButton.UseVisualStyleBackColor = true;
            this.hlpButton.Click += this.CaptureButtonClicked;
            //
            // analyseButton
            //
            this.analyseButton.ImeMode = ImeMode.NoControl;
            this.analyseButton.Location = new Point(73, 3);
            this.analyseButton.Name = ResourceStrings.Lookup(18932);
            this.analyseButton.Size = new Size(EmbeddedData.GetInt32(27), 30);
            this.analyseButton.TabIndex = EmbeddedData.GetInt32(54);
            this.analyseButton.Text = Resources.GetResourceText20();
            this.analyseButton.UseVisualStyleBackColor = true;
            this.analyseButton.Click += this.LoadOemXml;
            //
            // studBtn4
            //
            this.studBtn4.ImeMode = ImeMode.NoControl;
            this.studBtn4.Location = new Point(EmbeddedData.GetInt32(55), 3);
            this.studBtn4.Name = ResourceStrings.Lookup(19066);
            this.studBtn4.Size = new Size(EmbeddedData.GetInt32(27), 30);
            this.studBtn4.TabIndex = EmbeddedData.GetInt32(56);
            this.studBtn4.Text = Resources.GetResourceText17();
            this.studBtn4.UseVisualStyleBackColor = true;
            this.studBtn4.Click += this.CompensationButtonClicked;
            //
            // cylinderCountButton1
            //
            this.cylinderCountButton1.AutoSize = true;
            this.cylinderCountButton1.ImeMode = ImeMode.NoControl;
            this.cylinderCountButton1.Location = new Point(EmbeddedData.GetInt32(57), 3);
            this.cylinderCountButton1.Name = ResourceStrings.Lookup(19170);
            this.cylinderCountButton1.Size = new Size(30, 30);
            this.cylinderCountButton1.TabIndex = EmbeddedData.GetInt32(58);
            this.cylinderCountButton1.Text = ResourceStrings.Lookup(19189);
            this.cylinderCountButton1.UseVisualStyleBackColor = true;
            this.cylinderCountButton1.Click += this.CylinderCountSwitch;
            //
            // cylinderCountButton2
            //
            this.cylinderCountButton2.AutoSize = true;
            this.cylinderCountButton2.ImeMode = ImeMode.NoControl;
            this.cylinderCountButton2.Location = new Point(EmbeddedData.GetInt32(59), 3);
            this.cylinderCountButton2.Name = ResourceStrings.Lookup(19187);
            this.cylinderCountButton2.Size = new Size(30, 30);
            this.cylinderCountButton2.TabIndex = EmbeddedData.GetInt32(60);
            this.cylinderCountButton2.Text = ResourceStrings.Lookup(19138);
            this.cylinderCountButton2.UseVisualStyleBackColor = true;
            this.cylinderCountButton2.Click += this.CylinderCountSwitch;
            //
            // cylinderCountButton3
            //
            this.cylinderCountButton3.AutoSize = true;
            this.cylinderCountButton3.ImeMode = ImeMode.NoControl;
            this.cylinderCountButton3.Location = new Point(EmbeddedData.GetInt32(61), 3);
            this.cylinderCountButton3.Name = "captureButton";
            this.cylinderCountButton3.Size = new Size(30, 30);
            this.cylinderCountButton3.TabIndex = EmbeddedData.GetInt32(62);
            this.cylinderCountButton3.Text = ResourceStrings.Lookup(18742);
            this.cylinderCountButton3.UseVisualStyleBackColor = true;
            this.cylinderCountButton3.Click += this.CylinderCountSwitch;
            //
            // cylinderCountButton4
            //
            this.cylinderCountButton4.AutoSize = true;
            this.cylinderCountButton4.ImeMode = ImeMode.NoControl;
            this.cylinderCountButton4.Location = new Point(EmbeddedData.GetInt32(63), 3);
            this.cylinderCountButton4.Name = "saveButton";
            this.cylinderCountButton4.Size = new Size(30, 30);
            this.cylinderCountButton4.TabIndex = EmbeddedData.GetInt32(42);
            this.cylinderCountButton4.Text = ResourceStrings.Lookup(19055);
            this.cylinderCountButton4.UseVisualStyleBackColor = true;
            this.cylinderCountButton4.Click += this.CylinderCountSwitch;
            //
            // cylinderCountButton5
            //
            this.cylinderCountButton5.AutoSize = true;
            this.cylinderCountButton5.ImeMode = ImeMode.NoControl;
            this.cylinderCountButton5.Location = new Point(EmbeddedData.GetInt32(64), 3);
            this.cylinderCountButton5.Name = "listButton";
            this.cylinderCountButton5.Size = new Size(30, 30);
            this.cylinderCountButton5.TabIndex = EmbeddedData.GetInt32(29);
            this.cylinderCountButton5.Text = ResourceStrings.Lookup(19068);
            this.cylinderCountButton5.UseVisualStyleBackColor = true;
            this.cylinderCountButton5.Click += this.CylinderCountSwitch;
            //
            // cylinderCountButton6
            //
            this.cylinderCountButton6.AutoSize = true;
            this.cylinderCountButton6.ImeMode = ImeMode.NoControl;
            this.cylinderCountButton6.Location = new Point(EmbeddedData.GetInt32(65), 3);
            this.cylinderCountButton6.Name = ResourceStrings.Lookup(18887);
            this.cylinderCountButton6.Size = new Size(30, 30);
            this.cylinderCountButton6.TabIndex = EmbeddedData.GetInt32(66);
            this.cylinderCountButton6.Text = ResourceStrings.Lookup(18903);
            this.cylinderCountButton6.UseVisualStyleBackColor = true;
            this.cylinderCountButton6.Click += this.CylinderCountSwitch;
            //
            // cylinderCountButton7
            //
            this.cylinderCountButton7.AutoSize = true;
            this.cylinderCountButton7.ImeMode = ImeMode.NoControl;
            this.cylinderCountButton7.Location = new Point(EmbeddedData.GetInt32(67), 3);
            this.cylinderCountButton7.Name = ResourceStrings.Lookup(18898);
            this.cylinderCountButton7.Size = new Size(30, 30);
            this.cylinderCountButton7.TabIndex = EmbeddedData.GetInt32(68);
            this.cylinderCountButton7.Text = ResourceStrings.Lookup(18978);
            this.cylinderCountButton7.UseVisualStyleBackColor = true;
            this.cylinderCountButton7.Click += this.CylinderCountSwitch;
            //
            // studBtn10
            //
            this.studBtn10.ImeMode = ImeMode.NoControl;
            this.studBtn10.Location = new Point(3, EmbeddedData.GetInt32(69));
            this.studBtn10.Name = "studBtn10";
            this.studBtn10.SelectedIndex = -1;
            this.studBtn10.Size = new Size(EmbeddedData.GetInt32(27), 30);
            this.studBtn10.TabIndex = EmbeddedData.GetInt32(70);
            this.studBtn10.Text = "ComboBoxSelector";
            this.studBtn10.UseVisualStyleBackColor = true;
            this.studBtn10.Visible = false;
            this.studBtn10.SelectedIndexChanged += this.SensorCylinderSwitch;
            //
            // selectSensorCyl
            //
            this.selectSensorCyl.Anchor = AnchorStyles.Left;
            this.selectSensorCyl.FormattingEnabled = true;
            this.selectSensorCyl.Location = new Point(73, EmbeddedData.GetInt32(71));
            this.selectSensorCyl.Name = "selectSensorCyl";
            this.selectSensorCyl.Size = new Size(EmbeddedData.GetInt32(72), EmbeddedData.GetInt32(54));
            this.selectSensorCyl.TabIndex = 29;
            this.selectSensorCyl.Visible = false;
            this.selectSensorCyl.SelectedIndexChanged += this.SetValuesBySelectedGa;
            //
            // firingOrderSelector
            //
            this.firingOrderSelector.CylinderCount = 0;
            this.firingOrderSelector.ImeMode = ImeMode.NoControl;
            this.firingOrderSelector.Location = new Point(EmbeddedData.GetInt32(74), EmbeddedData.GetInt32(69));
            this.firingOrderSelector.Name = ResourceStrings.Lookup(18715);
            this.firingOrderSelector.Size = new Size(75, 30);
            this.firingOrderSelector.TabIndex = 24;
            this.firingOrderSelector.Text = ResourceStrings.Lookup(18790);
            this.firingOrderSelector.UseVisualStyleBackColor = true;
            this.firingOrderSelector.Visible = false;
            //
            // rpmMeter
            //
            this.rpmMeter.BackColor = Color.Gray;
            this.rpmMeter.BorderStyle = BorderStyle.FixedSingle;
            this.rpmMeter.DisplayUnit = Resources.GetResourceText41();
            this.rpmMeter.ErrorMessage = Resources.GetResourceText40();
            this.rpmMeter.Font = new Font("Microsoft Sans Serif", EmbeddedData.GetSingle(4));
            this.rpmMeter.ForeColor = Color.Black;
            this.rpmMeter.Location = new Point(EmbeddedData.GetInt32(76), EmbeddedData.GetInt32(69));
            this.rpmMeter.Name = "rpmMeter";
            this.rpmMeter.Size = new Size(EmbeddedData.GetInt32(77), EmbeddedData.GetInt32(45));
            this.rpmMeter.TabIndex = EmbeddedData.GetInt32(40);
            //
            // idLabel
            //
            this.idLabel.BackColor = SystemColors.Window;
            this.idLabel.BorderStyle = BorderStyle.FixedSingle;
            this.idLabel.Font = new Font("Microsoft Sans", EmbeddedData.GetSingle(5));
            this.idLabel.ImeMode = ImeMode.NoControl;
            this.idLabel.Location = new Point(EmbeddedData.GetInt32(78), 3);
            this.idLabel.Margin = new Padding(3);
            this.idLabel.Name = "Identifierlabel";
            this.idLabel.Size = new Size(EmbeddedData.GetInt32(79), EmbeddedData.GetInt32(80));
            this.idLabel.TabIndex = 8;
            this.idLabel.Click += this.IdLabelClicked;
            //
            // splittPanel
            //
            this.splittPanel.AutoSize = true;
            this.splittPanel.Location = new Point(3, 3);
            this.splittPanel.Name = "imageButton1";
            this.splittPanel.Size = new Size(EmbeddedData.GetInt32(81), EmbeddedData.GetInt32(82));
            this.splittPanel.TabIndex = 8;
            this.splittPanel.Text = ResourceStrings.Lookup(18514);
            this.splittPanel.UseVisualStyleBackColor = true;
            this.splittPanel.Click += this.SplittPanelClicked;
            //
            // view
            //
            this.view.AutoScale = false;
            this.view.AutoScaleX = false;
            this.view.AutoScaleY = false;
            this.view.BackColor = Color.White;
            this.view.BorderStyle = BorderStyle.FixedSingle;
            this.view.ChannelBackColor = Color.White;
            this.view.ChannelCount = 1;
            this.view.ChannelLayout = ChannelLayouts.Stacked;
            this.view.ContextMenuStrip = this.optionsMenu;
            this.view.CurrentView = SignalViews.RpmView;
            this.view.Dock = DockStyle.Fill;
            this.view.ForeColor = Color.Black;
            grid.Color = Color.LightGray;
            grid.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            grid.Visible = true;
            this.view.Grid = grid;
            this.view.GridVisible = true;
            this.view.Location = new Point(0, 0);
            this.view.MasterYAxis = 0;
            this.view.MouseMode = MouseModes.PanX_PanY_ZoomAnywhere;
            this.view.MouseZooming = ScrollBars.None;
            this.view.Name = "signalView1";
            this.view.Padding = new Padding(5);
            rangeX.High = EmbeddedData.GetDouble(6);
            rangeX.Length = EmbeddedData.GetDouble(6);
            rangeX.Low = EmbeddedData.GetDouble(5);
            this.view.RangeX = rangeX;
            this.view.ShowXAxis = true;
            this.view.ShowYAxis = true;
            this.view.Signal = null;
            this.view.Size = new Size(EmbeddedData.GetInt32(46), EmbeddedData.GetInt32(48));
            this.view.TabIndex = 1;
            this.view.XAxisColor = SystemColors.ControlText;
            this.view.MouseInteractable = true;
            this.view.MouseZoomed += this.ViewMouseZoomed;
            //
            // barGraph
            //
            this.barGraph.BackColor = SystemColors.Window;
            this.barGraph.ContextMenuStrip = this.mouseMenu;
            this.barGraph.Dock = DockStyle.Fill;
            this.barGraph.ErrorMessage = ResourceStrings.Lookup(18814);
            this.barGraph.ErrorOccurred = false;
            this.barGraph.Location = new Point(0, 0);
            this.barGraph.Name = ResourceStrings.Lookup(18756);
            this.barGraph.Padding = new Padding(5);
            rangeY.High = EmbeddedData.GetDouble(6);
            rangeY.Length = EmbeddedData.GetDouble(6);
            rangeY.Low = EmbeddedData.GetDouble(5);
            this.barGraph.AccelRangeY = rangeY;
            this.barGraph.ShowStats = false;
            this.barGraph.Size = new Size(EmbeddedData.GetInt32(46), EmbeddedData.GetInt32(83));
            this.barGraph.TabIndex = 3;
            this.barGraph.AccelUnit = StaticUnits.Unit;
            this.barGraph.ShrinkTextToFit = true;
            //
            // CompressionTest
            //
            this.AutoScaleDimensions = new SizeF(EmbeddedData.GetSingle(6), EmbeddedData.GetSingle(7));
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.layoutPanel);
            this.Name = "CompressionTest";
            this.Size = new Size(EmbeddedData.GetInt32(43), EmbeddedData.GetInt32(44));
            this.optionsMenu.ResumeLayout(false);
            this.mouseMenu.ResumeLayout(false);
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            this.mainPanel.Panel1.ResumeLayout(false);
            this.mainPanel.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.mainPanel).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.topFlowLayoutPanel.ResumeLayout(false);
            this.topFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Matches on Number alone; FirstOrDefault takes the first engine with that number.
        /// </summary>
        private bool IsOemFound(PreDefinedEngine oem) => oem.Number == this.args.OemSelectionNumber;
    }
}
