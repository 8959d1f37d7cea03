/*
 * Hosts a set of vibration views (frequency, engine order, road speed, bar graph, 3D frequency,
 * time domain and diagram). Each view is attached to a radio button through its Tag, and the
 * checked button decides which view is shown and which one receives data requests. Range setters
 * copy a value to every tagged view, so switching views keeps the same scale. The last range
 * request is cached so that ReapplyRange can send it again after a change to the view, channel,
 * PID or display mode. The context menu is rebuilt from the settings each time it opens. State is
 * saved as binary (selected view name, then the FFT panel state) and as an XML layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.TimeDomain;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using TorleLia;
using BrivaVik.Ranges;
using BrivaVik.Units;
using DisplayMode = NoiseVibrationHarshness.Settings.DisplayMode;

internal sealed partial class FrequencyTrackerPanel : UserControl, IRangeSelector, ISavable, ILoadable
{
    /// <summary>
    /// Frequency is the fallback name given to the feature lookup in SelectDefaultView. It is
    /// matched against the Name of a view control, not against a radio button.
    /// </summary>
    public const string Frequency = "Frequency";
    public const string EngineOrder = "EngineOrder";
    public const string RoadSpeed = "RoadSpeed";
    /// <summary>
    /// Parsed once and filled in OnDisplayModeChanged with a single argument, the display name of
    /// the mode the toggle button would switch to.
    /// </summary>
    public static readonly CompositeFormat DisplayModeFormat = CompositeFormat.Parse(Resources.DisplayModeToggleButton_Tooltip_SwitchDisplayMode_Format);
    /// <summary>
    /// These initial ranges are used only by ApplyAccelerationUnit, which picks one per
    /// acceleration unit, and by ResetScale, which uses the rpm range as the zoom range for every
    /// view.
    /// </summary>
    private static readonly RangeD InitialFrequencyGraphHorizontalRange = new RangeD(1, 85);
    private static readonly RangeD InitialDbRange = new RangeD(87.5, 24);
    private static readonly RangeD InitialRpmGraphHorizontalRange = new RangeD(87.5, 12.5);
    private static readonly RangeD InitialSpeedGraphHorizontalRange = new RangeD(1, 85);

    /// <summary>
    /// Hosted inside treeDropDown and shown by the Add vibration button. Its checkbox events drive
    /// the report panel's acceleration and microphone flags.
    /// </summary>
    private readonly VibrationTreePanel vibrationTreePanel;
    /// <summary>
    /// This is the live control collection of viewSelectorPanel. Loops declared over RadioButton
    /// cast each entry, so the panel is expected to hold only radio buttons.
    /// </summary>
    private readonly Control.ControlCollection viewRadioButtons;
    private readonly ToolStripMenuItem channelsInViewMenuItem;
    private readonly bool isInitializing;
    private readonly ToolStripMenuItem displayModeMenuItem;
    private readonly ToolStripMenuItem pidsInViewMenuItem;
    private readonly ToolStripDropDown treeDropDown;
    private readonly ToolStripMenuItem referenceWaveformsMenuItem;
    private readonly ToolStripMenuItem frequencyMaskMenuItem;
    private readonly VibrationSettings vibrationSettings;
    private readonly AdvancedOptions advancedOptions;
    /// <summary>
    /// horizontalRange, autoScale, engineCountedPulsesPerRev and dataRequest keep the last
    /// arguments passed to TryApplyRange so that ReapplyRange can replay them. A null
    /// horizontalRange or dataRequest means there is nothing to replay.
    /// </summary>
    private NumericRange<double>? horizontalRange;
    private InterfaceManager? interfaceManager;
    /// <summary>
    /// Holds the mode the toggle button switches to. It is set to the opposite of the current mode
    /// in OnDisplayModeChanged.
    /// </summary>
    private DisplayMode desiredDisplayMode;
    private bool autoScale;
    private VibrationAnalyser.DataRequest? dataRequest;
    private float engineCountedPulsesPerRev;
    /// <summary>
    /// Raised by the Print report and Details buttons. Both are no-ops while nothing is subscribed.
    /// </summary>
    private PrintPreviewDataEvent? myPrintPreviewDataEvent;
    private ShowDetailsEvent? myShowDetailsEvent;

    public FrequencyTrackerPanel(VibrationSettings vibrationSettings,
        VibrationController vibrationController)
    {
        this.vibrationSettings = vibrationSettings;
        advancedOptions = vibrationSettings.AdvancedOptions;
        // The designer-created controls must exist before the localized texts, controllers and
        // settings below are applied to them.
        InitializeComponent();
        ApplyLocalizedTexts();
        vibrationTreePanel = new VibrationTreePanel();
        rpmOrderView.SetController(vibrationController);
        roadSpeedView.SetController(vibrationController);
        diagramView.ApplyVibrationController(vibrationController);
        vibrationTreePanel.SetController(vibrationController);
        timeDomainGraph.SetVibrationSettings(vibrationSettings);
        rpmOrderView.SetSettings(vibrationSettings);
        roadSpeedView.SetSettings(vibrationSettings);
        diagramView.ApplyVibrationSettings(vibrationSettings);
        // These listeners keep the toggle button, its visibility and the graph ranges in step with
        // later settings changes.
        vibrationSettings.AddDisplayModeListener(OnDisplayModeChanged);
        vibrationSettings.AddConfigurationListener(OnSettingsConfigurationChanged);
        vibrationSettings.AddHorizontalGraphRangeChangeListener(OnHorizontalGraphRangeChanged);
        vibrationSettings.NotifyConfigurationChanged += OnNotifyConfigurationChanged;
        viewRadioButtons = viewSelectorPanel.Controls;
        // Tags must be assigned before SelectDefaultView, because selection finds views through
        // each button's Tag. Only buttons whose Visible flag is set at this point count as
        // available.
        AssignViewTags();
        UpdateViewAvailability();
        SelectDefaultView();
        AssignContexts();
        toolTip.SetTooltipHeading(displayModeToggleButton, Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_DisplayMode);
        // Runs the checked-changed handler for every button so each view's visibility matches its
        // button and gets the context menu. ReapplyRange does nothing here because no data request
        // has been cached yet.
        isInitializing = true;
        foreach (Control control in viewRadioButtons)
        {
            ViewRadioButton_CheckedChanged(control, EventArgs.Empty);
        }
        isInitializing = false;

        vibrationTreePanel.AddCheckedChangedHandler(OnVibrationTreeCheckedChanged);
        vibrationTreePanel.AddChangedHandler(OnVibrationTreeChanged);
        // The feature flag hides unknown channels, so its value is inverted. With the default of
        // false, unknown channels are shown.
        var showUnknown = !FeaturesLookup.GetInstance().GetFeature<bool>("FrequencyTrackerHideUnknownChannels", false);
        vibrationTreePanel.SetShowUnknownChecked(showUnknown);
        // The drop-down gets a margin of 6 on every side (3 plus 3) and takes its size from the
        // tree panel it hosts.
        treeDropDown = new ToolStripDropDown()
        {
            AutoSize = true,
            Size = vibrationTreePanel.Size,
            Margin = Padding.Add(new Padding(3), new Padding(3))
        };
        var toolStripControl = new ToolStripControlHost(vibrationTreePanel)
        {
            AutoSize = false
        };
        treeDropDown.BackColor = toolStripControl.BackColor;
        treeDropDown.Items.Add(toolStripControl);
        // These two items belong to fftGraphPanel and are only added to this menu. Before this
        // assignment the mask field is null and UpdateFrequencyMaskMenuItem returns early, so the
        // call below is what first syncs its Enabled state.
        referenceWaveformsMenuItem = fftGraphPanel.GetReferenceWaveformsMenuItem();
        frequencyMaskMenuItem = fftGraphPanel.GetFrequencyMaskMenuItem();
        UpdateFrequencyMaskMenuItem();
        displayModeMenuItem = new ToolStripMenuItem(Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_DisplayMode)
        {
            AutoSize = true
        };
        displayModeMenuItem.DropDown.AutoSize = true;
        channelsInViewMenuItem = new ToolStripMenuItem(Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_ChannelsInView)
        {
            AutoSize = true
        };
        channelsInViewMenuItem.DropDown.AutoSize = true;
        // Cancelling the close on item clicks keeps the channel and PID lists open, so several
        // entries can be toggled in one visit.
        channelsInViewMenuItem.DropDown.Closing += ContextMenu_Closing_CancelWhenItemClicked;
        pidsInViewMenuItem = new ToolStripMenuItem(Resources.VibrationAnalysiser_FreqTrackPanel_ContextMenu_PidsInView)
        {
            AutoSize = true
        };
        pidsInViewMenuItem.DropDown.AutoSize = true;
        pidsInViewMenuItem.DropDown.Closing += ContextMenu_Closing_CancelWhenItemClicked;
        contextMenuStrip.Items.AddRange(new ToolStripMenuItem[]
        {
            referenceWaveformsMenuItem,
            frequencyMaskMenuItem,
            channelsInViewMenuItem,
            pidsInViewMenuItem,
            displayModeMenuItem
        });
        // Every opening rebuilds all submenus from the current settings, selected view and
        // results.
        contextMenuStrip.Opening += ContextMenuStrip_Opening;
    }

    public void AddPrintPreviewDataHandler(PrintPreviewDataEvent handler) => myPrintPreviewDataEvent += handler;

    public void RemovePrintPreviewDataHandler(PrintPreviewDataEvent handler) => myPrintPreviewDataEvent -= handler;

    public void AddShowDetailsHandler(ShowDetailsEvent handler) => myShowDetailsEvent += handler;

    public void RemoveShowDetailsHandler(ShowDetailsEvent handler) => myShowDetailsEvent -= handler;

    /// <summary>
    /// Reads the zoom (scaled) range of the selected view. It throws if no view is selected.
    /// </summary>
    public RangeD GetSelectedRange() => GetSelectedBinding().ScaledRange;

    /// <summary>
    /// Applies the zoom to every tagged view, not just the selected one. Equal ranges are skipped
    /// so views are not set again with the value they already have.
    /// </summary>
    public void SetZoomRange(RangeD range)
    {
        foreach (Control control in viewRadioButtons)
        {
            if (control.Tag is not IVibrationChannel graph)
            {
                continue;
            }
            if (graph.ScaledRange != range)
            {
                graph.ScaledRange = range;
            }
        }
    }

    public bool IsLinkScalesChecked() => linkScalesMenuItem.Checked;

    public void SetLinkScales(bool value) => linkScalesMenuItem.Checked = value;

    public bool IsScaleToFitChecked() => scaleToFitMenuItem.Checked;

    public void SetScaleToFit(bool value) => scaleToFitMenuItem.Checked = value;

    public bool IsObdVisible() => timeDomainGraph.IsShowPidConfig();

    public void SetObdVisible(bool value) => timeDomainGraph.SetShowPidConfig(value);

    /// <summary>
    /// The getter reads the selected view, while the setter writes to every view whose range
    /// differs.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD HorizontalRange
    {
        get => GetSelectedBinding().DisplayRange;
        set
        {
            foreach (Control control in viewRadioButtons)
            {
                if (control.Tag is not IVibrationChannel graph)
                {
                    continue;
                }
                if (graph.DisplayRange != value)
                {
                    graph.DisplayRange = value;
                }
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD FrequencyRange
    {
        // The frequency range is stored as each view's MinimumRange.
        get => GetSelectedBinding().MinimumRange;
        set
        {
            // The FFT graph's x-axis unit is rebuilt from the configured frequency unit on every
            // assignment, even if no view range changes.
            fftGraphPanel.GetGraph().XAxisDisplayUnit = FrequencyUnitFactory.Create(advancedOptions.MaxFrequencyOfInterestUnits);
            foreach (Control control in viewRadioButtons)
            {
                if (control.Tag is not IVibrationChannel graph) continue;
                if (graph.MinimumRange != value)
                    graph.MinimumRange = value;
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD AccelerationRange
    {
        // The acceleration range is stored as each view's MaximumRange. A view with a null
        // MaximumRange always receives the value.
        get => GetSelectedBinding().MaximumRange;
        set
        {
            foreach (Control control in viewRadioButtons)
            {
                if (control.Tag is not IVibrationChannel graph)
                {
                    continue;
                }
                if (graph.MaximumRange is null || !graph.MaximumRange.Equals(value))
                {
                    graph.MaximumRange = value;
                }
            }
        }
    }

    /// <summary>
    /// Returns the view of the first checked radio button whose Tag is a vibration channel. If no
    /// button is checked, it throws ArgumentException, which affects the HorizontalRange getter,
    /// Save and the PID menu build.
    /// </summary>
    internal IVibrationChannel GetSelectedBinding()
    {
        foreach (RadioButton control in viewRadioButtons)
        {
            if (control.Checked && control.Tag is IVibrationChannel result)
            {
                return result;
            }
        }
        throw new ArgumentException("No active displaygraph");
    }

    /// <summary>
    /// The diagram view is not used as a data target. When it is selected, the report panel is
    /// loaded with the current results set and returned in its place.
    /// </summary>
    internal IVibrationChannel GetActiveBinding()
    {
        var current = GetSelectedBinding();
        if (current is not DiagramHostView)
        {
            return current;
        }
        vibrationReportPanel.ShowResults(vibrationSettings.CurrentResultsSet);
        return vibrationReportPanel;
    }

    /// <summary>
    /// Names come from the tagged view controls, but visibility is taken from the radio buttons.
    /// The names are returned in panel order as a read-only array.
    /// </summary>
    private IEnumerable<string> GetVisibleViewNames()
    {
        List<string> results = new List<string>();
        foreach (RadioButton control in viewRadioButtons)
        {
            if (control.Tag is not Control realControl)
            {
                continue;
            }
            if (control.Visible)
            {
                results.Add(realControl.Name);
            }
        }
        return Array.AsReadOnly(results.ToArray());
    }

    private string GetSelectedViewName()
    {
        return ((Control)GetSelectedBinding()).Name;
    }

    /// <summary>
    /// Unchecking before checking makes the button raise CheckedChanged even when it is already
    /// checked, so visibility and range replay run again. A name that matches no tagged control
    /// changes nothing.
    /// </summary>
    private void SelectView(string viewName)
    {
        foreach (RadioButton control in viewRadioButtons)
        {
            if (control.Tag is not Control c)
            {
                continue;
            }
            if (c.Name != viewName)
            {
                continue;
            }

            control.Checked = false;
            control.Checked = true;
            return;
        }
    }

    /// <summary>
    /// Resets every view and drops the cached horizontal range, so ReapplyRange does nothing until
    /// the next TryApplyRange. The other cached request fields are kept.
    /// </summary>
    public void ClearRanges()
    {
        foreach (Control control in viewRadioButtons)
        {
            if (control.Tag is not IVibrationChannel graph) continue;
            graph.Reset2();
        }
        horizontalRange = null;
    }

    /// <summary>
    /// The cache is updated before any view is looked at, so a later ReapplyRange can retry even if
    /// this call finds no target.
    /// </summary>
    public bool TryApplyRange(NumericRange<double> horizontalRange, float engineCountedPulsesPerRev, bool t2m, VibrationAnalyser.DataRequest dr)
    {
        this.horizontalRange = horizontalRange;
        autoScale = t2m;
        this.engineCountedPulsesPerRev = engineCountedPulsesPerRev;
        dataRequest = dr;
        // Only the first checked button with a channel Tag receives the request, and its result is
        // returned. The method returns false when no button is checked.
        foreach (Control control in viewSelectorPanel.Controls)
        {
            RadioButton? rb = control as RadioButton;
            if (rb is null)
            {
                continue;
            }
            if (!rb.Checked)
            {
                continue;
            }
            IVibrationChannel? channel = control.Tag as IVibrationChannel;
            if (channel is null)
            {
                continue;
            }
            if (this.horizontalRange is null)
            {
                continue;
            }

            return channel.TryApplyRequest(this.horizontalRange.Value, engineCountedPulsesPerRev, autoScale, dr);
        }
        return false;
    }

    public void InitializeAll()
    {
        foreach (Control control in viewRadioButtons)
        {
            if (control.Tag is not IVibrationChannel graph)
            {
                continue;
            }
            graph.Initialize();
        }
    }

    /// <summary>
    /// Reads in the same order Save writes: the view name string first, then the FFT panel state.
    /// </summary>
    public void LoadObject(BinaryReader binaryReader, AppendedFileDataReader appendedFileDataReader)
    {
        LoadSelection(binaryReader);
        fftGraphPanel.LoadState(binaryReader, appendedFileDataReader);
    }

    public void Save(BinaryWriter binaryWriter, Dictionary<string, byte[]> auxilliaryData)
    {
        // Throws through GetSelectedBinding if no view is selected, before anything is written.
        binaryWriter.Write(GetSelectedViewName());
        fftGraphPanel.SaveState(binaryWriter, auxilliaryData);
    }

    public void LoadSelection(BinaryReader binaryReader)
    {
        // If the stored name is unknown or its button is hidden, the first visible view is
        // selected instead.
        var name = binaryReader.ReadString();
        SelectViewOrFirst(name);
    }

    /// <summary>
    /// Handles only the first visible tagged view, which is normally the selected one because
    /// visibility follows the checked button. Every path after that view returns.
    /// </summary>
    public void UpdateVisibleGraphs()
    {
        foreach (Control radioButton in viewRadioButtons)
        {
            if (radioButton.Tag is not Control view)
            {
                continue;
            }
            if (!view.Visible)
            {
                continue;
            }
            if (view is not IVibrationChannel channel)
            {
                return;
            }
            var changed = false;
            // Ranges of length 1 or less are ignored. Accepted ranges are pushed to all views
            // through HorizontalRange and SetZoomRange.
            if (channel.TryGetDisplayRange(out var displayRange) && displayRange.Length > 1)
            {
                HorizontalRange = displayRange;
                changed = true;
            }
            if (channel.TryGetScaledRange(out var scaledRange) && scaledRange.Length > 1)
            {
                SetZoomRange(scaledRange);
                changed = true;
            }
            if (!changed)
            {
                return;
            }
            // Off the UI thread, the refresh is posted with BeginInvoke when a handle exists and
            // skipped when it does not. On the UI thread it runs directly.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(view.Refresh));
                return;
            }
            if (InvokeRequired)
            {
                return;
            }
            view.Refresh();
            return;
        }
    }

    /// <summary>
    /// Calls to this method are removed by the compiler in builds without the DEBUG symbol.
    /// </summary>
    [Conditional("DEBUG")]
    public void ShowDebugText(string message)
    {
        debugText.Visible = true;
        debugText.Text = message;
    }

    public void ApplyAccelerationUnit()
    {
        // G uses the frequency range, DbG the dB range and Ms2 the speed range. Any other unit
        // throws. The chosen range goes to every view.
        RangeD range = advancedOptions.AccelerationUnitType switch
        {
            AccelerationUnitType.G => InitialFrequencyGraphHorizontalRange,
            AccelerationUnitType.DbG => InitialDbRange,
            AccelerationUnitType.Ms2 => InitialSpeedGraphHorizontalRange,
            _ => throw new ArgumentOutOfRangeException(),
        };
        HorizontalRange = range;
    }

    public void BindAnalyserEvents(VibrationAnalyser vibrationAnalyser)
    {
        AddPrintPreviewDataHandler(vibrationAnalyser.InvokePrintPreviewData);
        AddShowDetailsHandler(vibrationAnalyser.InvokeShowDetails);
    }

    /// <summary>
    /// Stored for RestartPlayback, which does nothing until this has been called.
    /// </summary>
    public void SetInterfaceManager(InterfaceManager value)
    {
        interfaceManager = value;
        timeDomainGraph.SetInterfaceManager(value);
    }

    public void SaveLayout(XmlWriter writer, FileSavingDestination fileSavingDestination)
    {
        // Writes a FrequencyTrackerPanel element. It holds the time-domain settings written
        // directly, followed by one child element each for the FFT, engine-order and road-speed
        // views. LoadLayout reads these same paths.
        writer.WriteStartElement("FrequencyTrackerPanel");
        timeDomainGraph.WriteSettingsXml(writer, fileSavingDestination);
        writer.WriteStartElement("AllChannelOrderTrackGraph");
        fftGraphPanel.SaveXml2(writer);
        writer.WriteEndElement();
        writer.WriteStartElement("QuantityTimeDomainTachoGraph");
        rpmOrderView.SaveXml(writer);
        writer.WriteEndElement();
        writer.WriteStartElement("QuantityTimeDomainGraph");
        roadSpeedView.SaveXml(writer);
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    public void LoadLayout(XmlNode? node, LoadedXmlFileSource fileSource)
    {
        // A null node leaves the layout unchanged. The node given is the parent of the
        // FrequencyTrackerPanel element, so child paths are resolved relative to it.
        if (node is null)
        {
            return;
        }
        var panelNode = node.SelectSingleNode("FrequencyTrackerPanel");
        // Tells the time-domain graph whether the XML comes from a settings file rather than
        // another source.
        var isSettingsFile = fileSource == LoadedXmlFileSource.Settings;
        timeDomainGraph.ReadSettingsXml(panelNode, fileSource, isSettingsFile);
        fftGraphPanel.LoadXml(node.SelectSingleNode("FrequencyTrackerPanel/AllChannelOrderTrackGraph"));
        rpmOrderView.LoadFromXml(node.SelectSingleNode("FrequencyTrackerPanel/QuantityTimeDomainTachoGraph"));
        roadSpeedView.LoadFromXml(node.SelectSingleNode("FrequencyTrackerPanel/QuantityTimeDomainGraph"));
    }

    public void SetAxisUnits(SIUnitBase accelerationSourceUnit, SIUnitBase accelerationDiagramUnit) => fftGraphPanel.UpdateReferenceUnitBase(accelerationSourceUnit, accelerationDiagramUnit);

    /// <summary>
    /// Calls Refresh2 on every tagged view, selected or not.
    /// </summary>
    internal void ReinitialiseBindings()
    {
        foreach (Control control in viewRadioButtons)
        {
            if (control.Tag is not IVibrationChannel graph)
            {
                continue;
            }
            graph.Refresh2();
        }
    }

    /// <summary>
    /// Clears the data first, then restores the initial horizontal and zoom ranges.
    /// </summary>
    internal void ResetGraphs()
    {
        ClearAllGraphs();
        ResetScale();
    }

    /// <summary>
    /// Only views that implement ITimeDomainGraph are cleared. Other views keep their data.
    /// </summary>
    internal void ClearAllGraphs()
    {
        foreach (Control control in viewRadioButtons)
        {
            if (control.Tag is not ITimeDomainGraph graph)
            {
                continue;
            }
            graph.ClearGraphs();
        }
    }

    private bool HasMultiAxisBoxes()
    {
        if (vibrationSettings is null)
            return false;
        IReadOnlyList<NvhBoxConfiguration> boxes = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations;
        // True when any box runs in 3D or 2D mode.
        return boxes.Any(box => SimpleTools.In(box.NvhBoxMode, NvhBoxMode.Box_3D, NvhBoxMode.Box_2D));
    }

    /// <summary>
    /// When such a box exists, any 3D frequency selection is moved to the frequency view before
    /// view availability is updated.
    /// </summary>
    private void OnNotifyConfigurationChanged()
    {
        if (HasMultiAxisBoxes())
        {
            LeaveThreeDimensionalFrequencyView();
        }
        UpdateViewAvailability();
    }

    /// <summary>
    /// Unlike GetSelectedBinding, this tolerates non-radio controls, ignores Tags and returns null
    /// instead of throwing. If several buttons are checked, the last one wins.
    /// </summary>
    private RadioButton? GetCurrentRadioButton()
    {
        RadioButton? current = null;
        foreach (Control control in viewRadioButtons)
        {
            if (control is RadioButton radioButton && radioButton.Checked)
                current = radioButton;
        }
        return current;
    }

    private void LeaveThreeDimensionalFrequencyView()
    {
        var current = GetCurrentRadioButton();
        if (current is null)
        {
            return;
        }
        if (current != threeDimensionalFrequencyRadioButton)
        {
            return;
        }
        // The frequency button is checked first, and the 3D button is then cleared explicitly.
        frequencyRadioButton.Checked = true;
        threeDimensionalFrequencyRadioButton.Checked = false;
    }

    private void AssignContexts()
    {
        fftGraphPanel.Context = this;
        rpmOrderView.Context = this;
        roadSpeedView.Context = this;
        vibrationReportPanel.Context = this;
        threeDimensionalFrequencyPanel.Context = this;
        timeDomainGraph.Context = this;
        diagramView.Context = this;
    }

    /// <summary>
    /// This mapping is the only link between buttons and views. Every loop over viewRadioButtons
    /// finds its view through these Tags.
    /// </summary>
    private void AssignViewTags()
    {
        frequencyRadioButton.Tag = fftGraphPanel;
        engineOrderRadioButton.Tag = rpmOrderView;
        roadSpeedRadioButton.Tag = roadSpeedView;
        barGraphRadioButton.Tag = vibrationReportPanel;
        threeDimensionalFrequencyRadioButton.Tag = threeDimensionalFrequencyPanel;
        timeDomainRadioButton.Tag = timeDomainGraph;
        diagramRadioButton.Tag = diagramView;
    }

    private void SelectDefaultView()
    {
        // The feature value falls back to Frequency. It selects a view only if it equals a visible
        // view control's Name, and otherwise the first visible view is used.
        var viewName = FeaturesLookup.GetInstance().GetFeature<string>("FrequencyTrackerDefaultView", Frequency);
        SelectViewOrFirst(viewName);
    }

    /// <summary>
    /// For example, a saved name whose button is now hidden falls back to the first visible name.
    /// If no button is visible, nothing gets selected.
    /// </summary>
    private void SelectViewOrFirst(string viewName)
    {
        if (GetVisibleViewNames().Contains(viewName))
        {
            SelectView(viewName);
            return;
        }
        var firstViewName = GetVisibleViewNames().FirstOrDefault();
        if (firstViewName is not null)
        {
            SelectView(firstViewName);
        }
    }

    private void ContextMenu_Closing_CancelWhenItemClicked(object? sender, ToolStripDropDownClosingEventArgs e)
    {
        if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Old items are disposed before clearing, because removed items are not disposed by Clear.
    /// </summary>
    private void BuildDisplayModeMenu()
    {
        var isFourChannelOnly = vibrationSettings.NvhHardwareConfiguration.SensorSetup == SensorSetup.FourChannelOnly;
        var list = displayModeMenuItem.DropDownItems.OfType<IDisposable>().ToList();
        list.ForEach(item => item.Dispose());
        displayModeMenuItem.DropDownItems.Clear();
        var checkedModeUnavailable = false;
        foreach (var unit in vibrationSettings.GetAvailableDisplayModes())
        {
            // With a four-channel-only sensor setup, SingleAxis is shown as checked regardless of
            // the mode stored in the settings.
            var isCurrentMode = isFourChannelOnly
                ? unit.DisplayMode == DisplayMode.SingleAxis
                : vibrationSettings.CurrentDisplayMode == unit.DisplayMode;
            var menuItem = new ToolStripMenuItem(unit.NameForDisplayInUi)
            {
                AutoSize = true,
                Checked = isCurrentMode,
                Enabled = unit.Enabled
            };
            if (menuItem.Checked)
            {
                if (!menuItem.Enabled)
                {
                    checkedModeUnavailable = true;
                }
            }
            // The mode is copied into a local so each click handler keeps its own value.
            var displayMode = unit.DisplayMode;
            menuItem.Click += (sender, e) =>
            {
                menuItem.Checked = true;
                ChangeDisplayMode(displayMode);
                RebuildContextMenus();
            };
            displayModeMenuItem.DropDownItems.Add(menuItem);
        }
        // If the checked mode is disabled, the display falls back to SingleAxis and all menus are
        // rebuilt.
        if (checkedModeUnavailable)
        {
            ChangeDisplayMode(DisplayMode.SingleAxis);
            RebuildContextMenus();
        }
    }

    private void BuildReferenceWaveformsMenu()
    {
        // Assumes the first entry under the reference waveforms item is the Add submenu. The cast
        // throws if it is not a ToolStripMenuItem.
        var addReferenceMenuItem = (ToolStripMenuItem)referenceWaveformsMenuItem.DropDownItems[0];
        var list = addReferenceMenuItem.DropDownItems.OfType<IDisposable>().ToList();
        list.ForEach(item => item.Dispose());
        addReferenceMenuItem.DropDownItems.Clear();
        var results = vibrationSettings.CurrentResultsSet;
        if (results is not null)
        {
            // Adds one entry per non-null FFT result for the current display mode. A null results
            // set leaves the submenu empty, so it is disabled below.
            foreach (var result in results.FftResultsForCurrentDisplayMode.WhereNotNull())
            {
                var title = result.ListViewTitle;
                var menuItem = new ToolStripMenuItem(title)
                {
                    AutoSize = true
                };
                menuItem.Click += (sender, e) => AddReferenceWaveform(result, title);
                addReferenceMenuItem.DropDownItems.Add(menuItem);
            }
        }
        addReferenceMenuItem.Enabled = addReferenceMenuItem.DropDownItems.Count > 0;
    }

    private void AddReferenceWaveform(IVibrationAnalyserAllChannelResults result, string title)
    {
        // The result's channel index is mapped to its box, whose calibration value is passed to
        // the new reference channel.
        var boxIndex = VibrationAnalyserResultsHelpers.ConvertVibrationResultsChannelIndexToBoxIndex(vibrationSettings, result.ChannelIndex);
        var calibrationValue = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex].CalibrationValue;
        // The menu is closed before the reference channel is created and the menus are rebuilt.
        contextMenuStrip.Close();
        fftGraphPanel.CreateReferenceChannel2(result.ChannelIndex, title, calibrationValue);
        RebuildContextMenus();
    }

    private void BuildChannelsMenu()
    {
        // Candidate items are built on every call. They either replace the existing submenu or
        // only have their states copied across, and the finally block disposes those not adopted.
        var newSubMenu = new List<ToolStripMenuItem>(vibrationSettings.DisplayChannels.Count);
        try
        {
            foreach (var displayChannel in vibrationSettings.DisplayChannels)
            {
                var enabledChannelCount = vibrationSettings.DisplayChannels.Count(dc => dc.ChannelEnabled);
                var menuItem = new ToolStripMenuItem(displayChannel.ChannelNameForDisplay ?? "")
                {
                    AutoSize = true,
                    Checked = displayChannel.ChannelEnabled,
                    Enabled = enabledChannelCount != 1 || !displayChannel.ChannelEnabled
                };
                menuItem.Tag = displayChannel;
                menuItem.Click += (sender, e) => ToggleChannel(displayChannel);
                newSubMenu.Add(menuItem);
            }

            // The menu counts as unchanged when the count, the texts and the Tag references all
            // match. Matching Tags mean the existing click handlers still toggle the right
            // channel.
            var sameAsExistingMenu = newSubMenu.Count == channelsInViewMenuItem.DropDownItems.Count;
            if (sameAsExistingMenu == true)
            {
                for (var i = 0; i < newSubMenu.Count; i++)
                {
                    var test1 = newSubMenu[i];
                    var test2 = channelsInViewMenuItem.DropDownItems[i] as ToolStripMenuItem;
                    if (test2 is not null)
                    {
                        if (test1.Text == test2.Text
                          && test1.Tag == test2.Tag)
                        {
                            continue;
                        }
                    }
                    sameAsExistingMenu = false;
                    break;
                }
            }

            if (sameAsExistingMenu == false)
            {
                // Old items are disposed and replaced. newSubMenu is then emptied so the finally
                // block does not dispose the items just added.
                var list = channelsInViewMenuItem.DropDownItems.OfType<IDisposable>().ToList();
                list.ForEach(i => i.Dispose());
                channelsInViewMenuItem.DropDownItems.Clear();

                foreach (var item in newSubMenu)
                {
                    channelsInViewMenuItem.DropDownItems.Add(item);
                }
                newSubMenu.Clear();
                return;
            }

            // When the structure is unchanged, the existing item instances are kept and only their
            // Enabled and Checked states are updated. This also applies while the drop-down is
            // held open.
            for (var i = 0; i < newSubMenu.Count; i++)
            {
                var test1 = newSubMenu[i];
                var item = (ToolStripMenuItem)channelsInViewMenuItem.DropDownItems[i];
                item.Enabled = test1.Enabled;
                item.Checked = test1.Checked;
            }
        }
        finally
        {
            for (int i = newSubMenu.Count - 1; i >= 0; i--)
            {
                newSubMenu[i].Dispose();
                newSubMenu.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The enabled flag is flipped directly on the settings channel, and the cached range is then
    /// replayed and playback restarted so the change takes effect.
    /// </summary>
    private void ToggleChannel(DisplayChannel displayChannel)
    {
        displayChannel.ChannelEnabled = !displayChannel.ChannelEnabled;
        ReapplyCurrentRange();
        BuildChannelsMenu();
        RestartPlayback();
        RebuildContextMenus();
    }

    /// <summary>
    /// BuildPidMenu calls GetSelectedBinding, so a rebuild throws when no view is selected.
    /// </summary>
    private void RebuildContextMenus()
    {
        BuildChannelsMenu();
        BuildDisplayModeMenu();
        BuildReferenceWaveformsMenu();
        BuildPidMenu();
    }

    private void RestartPlayback()
    {
        interfaceManager?.IfPlayingForwardsThenStopAndImmediatelyPlayAgain();
    }

    /// <summary>
    /// The mode is written to the settings first, so the replayed range request uses the new mode.
    /// </summary>
    private void ChangeDisplayMode(DisplayMode displayMode)
    {
        vibrationSettings.CurrentDisplayMode = displayMode;
        ReapplyCurrentRange();
    }

    /// <summary>
    /// The cached range is saved because ClearRanges sets it to null. It is restored afterwards so
    /// ReapplyRange can resend the last request.
    /// </summary>
    private void ReapplyCurrentRange()
    {
        var range = horizontalRange;
        threeDimensionalFrequencyPanel.Reset2();
        ClearRanges();
        horizontalRange = range;
        ReapplyRange();
    }

    private void OnVibrationTreeCheckedChanged(bool isChecked)
    {
        vibrationReportPanel.SetAccelerationActive(isChecked);
    }

    private void ContextMenuStrip_Opening(object? sender, CancelEventArgs e) => RebuildContextMenus();

    private void BuildPidMenu()
    {
        // The scale and PID items apply only when the selected view is a time-domain graph, and
        // they are hidden or disabled otherwise.
        var task = GetSelectedBinding() as TimeDomainGraph;
        var isTimeDomain = task is not null;
        linkScalesMenuItem.Visible = pidSeparator.Visible = isTimeDomain;
        scaleToFitMenuItem.Visible = isTimeDomain;
        displayPidConfigurationMenuItem.Visible = isTimeDomain;
        pidsInViewMenuItem.Enabled = isTimeDomain;
        if (task is null)
        {
            return;
        }
        displayPidConfigurationMenuItem.Checked = timeDomainGraph.IsShowPidConfig();
        // Link scales is disabled when the menu was opened on an OBD sub-graph.
        linkScalesMenuItem.Enabled = contextMenuStrip.SourceControl is not ObdiiTimeDomainSubGraph;
        var pids = task.GetCapturingPids().ToArray();
        // The PID list and the PID configuration item are enabled only when the graph reports at
        // least one capturing PID.
        pidsInViewMenuItem.Enabled = displayPidConfigurationMenuItem.Enabled = pids.Length > 0;
        pidsInViewMenuItem.DropDownItems.OfType<IDisposable>().ToList().ForEach(i => i.Dispose());
        pidsInViewMenuItem.DropDownItems.Clear();
        foreach (var pid in pids)
        {
            var menuItem = new ToolStripMenuItem(pid.Name ?? "")
            {
                AutoSize = true,
                Checked = pid.VisibleInTimeDomainGraph
            };
            menuItem.Click += (sender, e) => TogglePidVisibility(pid, menuItem);
            pidsInViewMenuItem.DropDownItems.Add(menuItem);
        }
    }

    /// <summary>
    /// Layout is suspended while the PID flag is flipped, stored through the settings and the range
    /// is replayed. The menus are rebuilt after layout resumes.
    /// </summary>
    private void TogglePidVisibility(ObdiiCustom pid, ToolStripMenuItem menuItem)
    {
        SuspendLayout();
        try
        {
            pid.VisibleInTimeDomainGraph = !pid.VisibleInTimeDomainGraph;
            vibrationSettings.CustomObdiiStoringClass.SetPidVisibility(pid);
            // The clicked item is flipped directly because its drop-down stays open after the
            // click.
            menuItem.Checked = !menuItem.Checked;
            ReapplyCurrentRange();
        }
        finally
        {
            ResumeLayout();
        }
        RebuildContextMenus();
    }

    private void OnVibrationTreeChanged()
    {
        // The microphone flag follows the tree's show-unknown checkbox.
        vibrationReportPanel.SetMicrophoneActive(vibrationTreePanel.IsShowUnknownChecked());
    }

    private void ViewRadioButton_CheckedChanged(object? sender, EventArgs e)
    {
        if (sender is RadioButton changeOfChoiceUserInterfaceState
            && changeOfChoiceUserInterfaceState.Tag is Control control)
        {
            // When a non-time-domain view is unchecked, its display and zoom ranges are copied to
            // every view, so the newly selected view inherits the old scale.
            if (!changeOfChoiceUserInterfaceState.Checked)
            {
                var graph = changeOfChoiceUserInterfaceState.Tag as IVibrationChannel;
                var isTimeDomainGraph = graph is ITimeDomainGraph;
                if (graph is not null && !isTimeDomainGraph)
                {
                    HorizontalRange = graph.DisplayRange;
                    SetZoomRange(graph.ScaledRange);
                }
            }
            // Visibility follows the Checked state, which is why the visible tagged view is
            // treated as the selected one elsewhere. The channel key is hidden for the diagram
            // view.
            control.Visible = changeOfChoiceUserInterfaceState.Checked;
            control.ContextMenuStrip = contextMenuStrip;
            channelsOnScreenKey.Visible = control is not DiagramHostView;
            channelsOnScreenKey.SendToBack();
            channelsOnScreenKey.PerformLayout();
        }
        // The cached request is replayed even when the sender was not a tagged radio button.
        ReapplyRange();
    }

    private void UpdateReferenceWaveformsMenuItem(object? sender)
    {
        var radioButton = sender as RadioButton;
        if (radioButton is null)
        {
            return;
        }
        if (referenceWaveformsMenuItem is null)
        {
            return;
        }
        // Reference waveforms are enabled only while the frequency button is checked. The null
        // check covers calls made before the constructor assigns the item.
        referenceWaveformsMenuItem.Enabled = radioButton.Checked;
    }

    private void ReapplyRange()
    {
        // Both a cached range and a cached request are needed. Until the first TryApplyRange, and
        // after ClearRanges, nothing is sent.
        if (horizontalRange.HasValue && dataRequest is not null)
        {
            TryApplyRange(horizontalRange.Value, engineCountedPulsesPerRev, autoScale, dataRequest);
        }
    }

    private void AutoScaleMenuItem_Click(object? sender, EventArgs e)
    {
        // The selected view gets the first chance to handle auto scale for the control the menu
        // was opened on. With no source control, the enum's default value is compared instead.
        var result = default(ChannelSummaryView);
        if (contextMenuStrip.SourceControl is not null)
        {
            result = GetSelectedBinding().CreateSummary(contextMenuStrip.SourceControl);
        }
        // Falls back to applying the visible graph's own ranges to all views only when the view
        // reports NotHandled.
        if (result != ChannelSummaryView.NotHandled)
        {
            return;
        }
        UpdateVisibleGraphs();
    }

    private void AddVibrationButton_Click(object? sender, EventArgs e)
    {
        var preferredSize = treeDropDown.GetPreferredSize(Size.Empty);
        // Aligns the drop-down's right edge with the button's right edge, adjusted by the grip
        // margin, and opens it upward by its own height. For example, a 100-pixel button and a
        // 250-pixel drop-down give an x offset of -150 plus the grip margin.
        treeDropDown.Show(addVibrationButton, addVibrationButton.Width - preferredSize.Width + treeDropDown.GripMargin.Horizontal, -preferredSize.Height);
    }

    private void ResetScaleMenuItem_Click(object? sender, EventArgs e)
    {
        // Same pattern as auto scale: the selected view's editor handles the reset unless it
        // returns NotHandled.
        var result = default(ChannelEditorView);
        if (contextMenuStrip.SourceControl is not null)
        {
            result = GetSelectedBinding().CreateEditor(contextMenuStrip.SourceControl);
        }
        if (result != ChannelEditorView.NotHandled)
        {
            return;
        }
        ResetScale();
    }

    private void ResetScale()
    {
        // The horizontal range depends on the acceleration unit, while the zoom always returns to
        // the initial rpm range for every view.
        ApplyAccelerationUnit();
        SetZoomRange(InitialRpmGraphHorizontalRange);
    }

    private void PrintReportButton_Click(object? sender, EventArgs e)
    {
        if (myPrintPreviewDataEvent is null)
        {
            return;
        }
        myPrintPreviewDataEvent.Invoke();
    }

    private void DetailsButton_Click(object? sender, EventArgs e)
    {
        if (myShowDetailsEvent is null)
        {
            return;
        }
        myShowDetailsEvent.Invoke();
    }

    private void OnDisplayModeChanged(DisplayMode value)
    {
        // VectorSum maps to SingleAxis, and any other mode maps to VectorSum. For example, a
        // change to SingleAxis makes the next toggle click select VectorSum.
        desiredDisplayMode = value == DisplayMode.VectorSum ? DisplayMode.SingleAxis : DisplayMode.VectorSum;
        string buttonText;
        string otherDisplayModeName;
        if (desiredDisplayMode == DisplayMode.VectorSum)
        {
            buttonText = Resources.DisplayModeToggleButton_Text_SwitchToDefaultView;
            otherDisplayModeName = Resources.Enum_DisplayMode_VectorSum;
        }
        else
        {
            buttonText = Resources.DisplayModeToggleButton_Text_SwitchToChannelsView;
            otherDisplayModeName = Resources.Enum_DisplayMode_Single;
        }
        // The tooltip is filled with the name of the mode the button would switch to, using the
        // current culture.
        var text = string.Format(CultureInfo.CurrentCulture, DisplayModeFormat, otherDisplayModeName);
        displayModeToggleButton.Text = buttonText;
        toolTip.SetTooltip(displayModeToggleButton, text);
    }

    private void OnSettingsConfigurationChanged()
    {
        UpdateDisplayModeToggleVisibility();
    }

    private void UpdateDisplayModeToggleVisibility()
    {
        // The toggle is shown only when at least one box is configured as triaxial.
        IReadOnlyList<NvhBoxConfiguration> boxes = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations;
        var hasTriaxialBox = boxes.Any(box => box.NvhBoxMode == NvhBoxMode.Triaxial);
        displayModeToggleButton.Visible = hasTriaxialBox;
    }

    private void DisplayModeToggleButton_Click(object? sender, EventArgs e)
    {
        // Uses the mode last computed by OnDisplayModeChanged. Before any notification it holds
        // the enum's default value.
        ChangeDisplayMode(desiredDisplayMode);
    }

    /// <summary>
    /// Beyond the shared view switching, the frequency button also controls whether the reference
    /// waveform and frequency mask items are enabled.
    /// </summary>
    private void FrequencyRadioButton_CheckedChanged(object? sender, EventArgs e)
    {
        ViewRadioButton_CheckedChanged(sender, e);
        UpdateReferenceWaveformsMenuItem(sender);
        UpdateFrequencyMaskMenuItem();
    }

    private void UpdateFrequencyMaskMenuItem()
    {
        if (frequencyMaskMenuItem is null)
        {
            return;
        }
        frequencyMaskMenuItem.Enabled = frequencyRadioButton.Checked;
    }

    private void ScaleToFitMenuItem_Click(object? sender, EventArgs e) => SetScaleToFit(!IsScaleToFitChecked());

    private void DisplayPidConfigurationMenuItem_Click(object? sender, EventArgs e) => SetObdVisible(!IsObdVisible());

    private void LinkScalesMenuItem_Click(object? sender, EventArgs e) => SetLinkScales(!IsLinkScalesChecked());

    /// <summary>
    /// Replaces the designer texts with localized resources. The constructor calls this right after
    /// InitializeComponent.
    /// </summary>
    private void ApplyLocalizedTexts()
    {
        threeDimensionalFrequencyRadioButton.Text = Resources.FrequencyTrackerPanel_3dFrequency;
        autoScaleMenuItem.Text = Resources.FrequencyTrackerPanel_AutoScale;
        timeDomainRadioButton.Text = Resources.FrequencyTrackerPanel_TimeDomain;
        frequencyRadioButton.Text = Resources.FrequencyTrackerPanel_Frequency;
        engineOrderRadioButton.Text = Resources.FrequencyTrackerPanel_RpmOrder;
        displayModeToggleButton.Text = Resources.FrequencyTrackerPanel_SwitchToChannelsView;
        addVibrationButton.Text = Resources.FrequencyTrackerPanel_AddVibration;
        scaleToFitMenuItem.Text = Resources.FrequencyTrackerPanel_ScaleToFit;
        linkScalesMenuItem.Text = Resources.FrequencyTrackerPanel_LinkScales;
        resetScaleMenuItem.Text = Resources.FrequencyTrackerPanel_ResetScale;
        roadSpeedRadioButton.Text = Resources.FrequencyTrackerPanel_RoadSpeed;
        printReportButton.Text = Resources.FrequencyTrackerPanel_PrintReport;
        displayPidConfigurationMenuItem.Text = Resources.FrequencyTrackerPanel_DisplayPidConfiguration;
        barGraphRadioButton.Text = Resources.FrequencyTrackerPanel_BarGraph;
        diagramRadioButton.Text = Resources.FrequencyTrackerPanel_Diagram;
        detailsButton.Text = Resources.FrequencyTrackerPanel_CaptionDetails;
    }

    private void OnHorizontalGraphRangeChanged(NumericRange<double> range)
    {
        // The same range is converted and stored as both the minimum and maximum range on every
        // view. Setting FrequencyRange also rebuilds the FFT axis unit.
        FrequencyRange = range.ToBrivaVikRange();
        AccelerationRange = range.ToBrivaVikRange();
    }
}
