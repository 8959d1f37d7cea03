/*
 * Builds the vibration-analysis plug-in by first creating a dependency-injection host and
 * resolving its settings, feature flags, powertrain and interface services, then building the UI
 * and wiring many events. Order in the constructor matters: services before controls, controls
 * before the handlers that touch them, and the setup wizard, example configuration and custom
 * settings applied last. The save and load events keep their handlers in private delegate fields
 * updated by lock-free compare-and-swap loops. While recording, a UI timer pushes the signal
 * history's current range into the display, and each result it reports is handed to a thread-pool
 * job.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using QuavoRix;
using QuavoRix.EventTypes;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using MelnoZa.Common.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Velbebex.Automotive;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Numerics;
using TorleLia;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Gui.FunctionGenerator;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Views.Dialogs;
using NoiseVibrationHarshness.Views.Tachometer;
using Timer = System.Windows.Forms.Timer;
using SettingChangedEventArgs = MelnoZa.Common.Settings.SettingChangedEventArgs;

namespace NoiseVibrationHarshness;

/// <summary>
/// Provides the main user interface and functionality for vibration analysis in a data acquisition or signal
/// processing environment. 
/// </summary>
/// <remarks>The VibrationAnalyser class extends HellCatPlugIn. It wires up vibration capture, channel options,
/// the tachometer view, the powertrain editor and vehicle communication interface detection, and exposes the
/// events used to save and load files.</remarks>
public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
{
	private readonly VibrationSpectrumAnalyser analysisEngine;
	/// <summary>
	/// Its text is sent to the display as the file name on every record tick, and its secondary
	/// part is reset whenever ProcessData returns true.
	/// </summary>
	private readonly SignalSummaryFormatter analysisBuffer = new();
	
	private const string FormatVersionOne = "1.0";
	private const string FormatVersionTwo = "2.0";
	
	private const string CustomSettingsSection = "CustomSettings";
	private const string VersionKey = "Version";
	private const string BasicModeKey = "BasicMode";
	private const string EnableNvhWizardKey = "EnableNvhWizard";
	private const string CalculateRoadSpeedKey = "CalculateRoadSpeed";
	private const string EnableObdLoggingKey = "EnableObdLogging";
	private const string DisplayAdvancedPowertrainConfigurationKey = "DisplayAdvancedPowertrainConfiguration";
	private const string DisplayVehicleDiagramKey = "DisplayVehicleDiagram";

	/// <summary>
	/// Parsed once when the type initialises, so later formatting of the unsupported-version
	/// message reuses the parsed form.
	/// </summary>
	private static readonly CompositeFormat VersionNotSupportedFormat = CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.VibrationAnalyzer_FileVersionNotSupported);

	/// <summary>
	/// Static, so it is shared by all instances: it starts true and the constructor clears it after
	/// loading the example configuration, which means any later instance sees false.
	/// </summary>
	private static bool advancedConfigSeeded = true;

	private readonly Color connectedColor = Color.Green, disconnectedColor = Color.Red;
	private readonly CommandLineParser commandLineParser;

	private readonly CaptureController captureController;
	/// <summary>
	/// Being readonly, it can only gain handlers inside the constructor, where Stop is added.
	/// </summary>
	private readonly Action<bool> loadingStateCallback;
	
	/// <summary>
	/// A Windows Forms timer, so OnRecordTick runs on the UI thread and can touch controls
	/// directly.
	/// </summary>
	private readonly Timer refreshTimer;

	private readonly FeaturesLookup featuresLookup;
	private readonly IOemFeatures oemFeatures;
	private readonly AdvancedOptions advancedOptions;
	private readonly IPowertrain _powertrain;
	private readonly VibrationSettings vibrationSettings;
	private readonly InterfaceManager interfaceManager;
	private readonly ChannelOptions channelOptions;
	// the tachometer page (WPF; null under Mono, see WpfSupport)
	private readonly object? tachometerView;

	private IConverter? activeScope = null;

	private IndicatorForm indicatorForm = null!;
	private FunctionGeneratorForm functionGeneratorForm = null!;
	private FunctionGenerator functionGenerator = null!;
	private VciCommunicationHandler? vciHandler = null!;
	// the calibration wizard being shown (its view is WPF)
	private NoiseVibrationHarshness.ViewModels.Dialogs.CalibrationWizardViewModel? calibrationWizard;

	private bool isGraphRangeReset;
	private bool isCaptureStarted;
	private bool isAborted;

	/// <summary>
	/// The constructor assigns ConfigureChannelOptions here instead of calling it.
	/// </summary>
	private Action deferredInitialisation = null!;
	private Func<CancellationToken, ISignalHistorySavable> savableHistoryFactory = null!;
	private ToolStripMenuItem calibrationMenuItem = null!;
	private ToolStripMenuItem analysisMenuItem = null!;
	private ToolStripMenuItem calibrateMenuItem = null!;
	/// <summary>
	/// Starts as an empty array, so readers get no null before any probe status is known.
	/// </summary>
	private IDeviceProbeStatus[] deviceProbes = Array.Empty<IDeviceProbeStatus>();
	private NVHTab nvhTab;
	/// <summary>
	/// Empty rather than default, because a default ImmutableArray throws when enumerated.
	/// </summary>
	private ImmutableArray<TriaxialVoltageOverRangeState> overRangeStates = [];
	private ScopeChannelIndex? selectedChannel;

	/// <summary>
	/// Backing delegate for the SaveFile event, changed only through the compare-and-swap loops in
	/// its accessors.
	/// </summary>
	private SaveFileEvent? saveFileRequested;
	private LoadFileEvent? loadFileHandlers;
	private PrintPreviewDataEvent printPreviewDataEvent = null!;
	private ShowDetailsEvent? showDetailsEvent;
	private EventHandler<VehicleCommunicationInterfaceStatusEventArgs>? statusChangedHandlers;
	private PrintDataEvent printDataEvent = null!;

	/// <summary>
	/// Filled once by the static constructor; slots it does not assign stay null.
	/// </summary>
	private static VelbebexConnectProbe?[] bncPlusProbes;
	private static int maximumGears;
	private bool isRunning;

	private readonly FileExportSupport exportSupport;
	private Func<string> lastDirectoryProvider = null!;

	private readonly ReadOnlyProperty<IDeviceProbeStatus[]> deviceProbesProperty;
	private bool bncPlusConnected;
	private string lastFileName = string.Empty;
	private bool isDirty;

	/// <summary>
	/// Set first thing in the constructor, before the host or any service exists.
	/// </summary>
	private static VibrationAnalyser instance = null!;
	private NvhSetupWizard analysisHost = null!;
	private IContainer components = null!;
	private VibrationView analyserDisplay = null!;
	private TabControl mainTabs = null!;
	private TabPage contentTab = null!;
	private TabPage analysisTab = null!;
	private TabPage settingsTab = null!;
	private Panel contentPanel = null!;
	private TabPage calibrationTab = null!;
	private ToolStrip toolStrip = null!;
	private Control tachometerHost = null!;
	private IHost host = null!;
	private readonly Lock syncLock = new();

	/// <summary>
	/// Runs once, before the type is first used: it fills fixed slots of the probe table, sets the
	/// static gear limit and forces unit identifier initialisation.
	/// </summary>
	static VibrationAnalyser()
	{
		var probes = new VelbebexConnectProbe?[ConstantProvider.GetInt32(61)];
		probes[ConstantProvider.GetInt32(0)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(62);
		probes[ConstantProvider.GetInt32(1)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(63);
		probes[ConstantProvider.GetInt32(5)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(64);
		probes[ConstantProvider.GetInt32(6)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(65);
		probes[ConstantProvider.GetInt32(4)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(66);
		probes[ConstantProvider.GetInt32(12)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(67);
		probes[ConstantProvider.GetInt32(13)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(68);
		probes[ConstantProvider.GetInt32(53)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(69);
		probes[ConstantProvider.GetInt32(54)] = (VelbebexConnectProbe)ConstantProvider.GetInt32(70);
		bncPlusProbes = probes;
		maximumGears = ConstantProvider.GetInt32(31);
		UnitBaseFileSafeIdentifiers.ForceInitialization();
	}

	public VibrationAnalyser(IHellCatPlugInDescriptor descriptor, CommandLineParser commandLineParser, Property<IConverter> virtualScopeProperty) : base(descriptor, virtualScopeProperty)
	{
		SetInstance(this);
		deviceProbesProperty = new ReadOnlyProperty<IDeviceProbeStatus[]>(GetChannelProbeStatuses);
		// BuildHost comes before every GetServiceProvider call below, which resolves the settings
		// and services stored in readonly fields.
		BuildHost();
		vibrationSettings = GetServiceProvider().GetRequiredService<VibrationSettings>();
		featuresLookup = GetServiceProvider().GetRequiredService<FeaturesLookup>();
		oemFeatures = GetServiceProvider().GetRequiredService<IOemFeatures>();
		advancedOptions = GetServiceProvider().GetRequiredService<AdvancedOptions>();
		_powertrain = GetServiceProvider().GetRequiredService<IPowertrain>();
		interfaceManager = GetServiceProvider().GetRequiredService<InterfaceManager>();
		channelOptions = GetServiceProvider().GetRequiredService<ChannelOptions>();
		// With no WPF support the view stays null and ShowTachometerView is skipped further down.
		tachometerView = WpfSupport.IsAvailable ? CreateTachometerView() : null;

		var vciApiDetector = GetServiceProvider().GetRequiredService<VciApiDetector>();
		vciApiDetector.Rp1210VciDetectionEnabled = oemFeatures.Rp1210VciDetectionEnabled;
		vciApiDetector.J2534VciDetectionEnabled = oemFeatures.J2534VciDetectionEnabled;
		vciApiDetector.ElmVciDetectionEnabled = oemFeatures.ElmVciDetectionEnabled;
		vciApiDetector.UnsupportedJ2534Apis = oemFeatures.UnsupportedJ2534Apis;
		// Select is lazy, so each id string is parsed with uint.Parse only when the detector
		// enumerates it; a non-numeric id throws a FormatException at that point, not here.
		vciApiDetector.UnsupportedIso22900ModuleTypeIds = oemFeatures.UnsupportedDpduModuleIds.Select<string, uint>(uint.Parse);

		Disposed += OnViewActivated;
		AllowedIntelligentProbes = GetServiceProvider().GetRequiredService<AllowedIntelligentProbes>();
		// Every channel is first reset to no probe and only then opened to the supported probes;
		// doing it the other way round would wipe the allowed set.
		AllowedIntelligentProbes.SetAllowedProbesForAllChannelsToNoProbe();
		AllowedIntelligentProbes.AllowProbesOnAnyChannel(BncPlusProbesSupportedForStrobeRpmDetection);
		// The gear limit changes only when the advanced powertrain editor is enabled; otherwise
		// the earlier value stands.
		if (oemFeatures.UseAdvancedPowertrainEditor)
		{
			MaximumNumberOfGearsSupported = ConstantProvider.GetInt32(54);
		}

		// The controls declared with null!, such as analyserDisplay, contentPanel and mainTabs,
		// are first used after this call.
		InitializeComponent();

		LocalizeTabTexts();
		if (tachometerView is not null)
		{
			ShowTachometerView();
		}

		exportSupport = new AtfxFileExporter(GetServiceProvider(), this);
		deferredInitialisation = ConfigureChannelOptions;

		loadingStateCallback += Stop;
		// The interval is set here, but the timer is not started in this constructor.
		refreshTimer = new Timer() { Interval = ConstantProvider.GetInt32(71) };

		refreshTimer.Tick += OnRecordTick;
		this.commandLineParser = commandLineParser;

		channelOptions.ResetDevice += OnScopeDisconnected;
		channelOptions.ClearingDataRequired += ClearingDataRequired;

		GetTachController().VciCommunicationHandlerChanged += RefreshVciDiagnostics;
		analyserDisplay.AddSelectionChanged(OnEditRequested);

		// The controller calls ProcessSignalBlock back for each block it captures.
		captureController = new CaptureController(ProcessSignalBlock, vibrationSettings);
		captureController.TriaxialOverRangeStateUpdated += OnOverRangeStatesUpdated;

		_powertrain.PowertrainChanged += OnGearTypeChanged;
		contentPanel.Controls.Add((Control)GetPowertrainEditor());

		mainTabs.SelectedIndexChanged += OnTabChanged;
		InitializeFeatures();

		// Built after InitializeFeatures and before SetupToolbars.
		analysisEngine = new VibrationSpectrumAnalyser(GetVibrationController(), vibrationSettings);
		SetupToolbars();

		interfaceManager.SignalHistorysSelectedTimeOrDurationChanged += OnSignalRangeChanged;
		RefreshMaximumSignalHistory();

		advancedOptions.SettingChanged += OnAdvancedOptionChanged;
		advancedOptions.SettingChanged += OnSettingChanged;

		UpdateVibrationEnabledStates();
		analyserDisplay.AttachTach(GetTachController());

		// The upper bound is the smaller of the maximum frequency of interest and the sensor's
		// frequency response, e.g. 2000 Hz and 1000 Hz give 1000 Hz.
		analyserDisplay.SetDisplayRange(new NumericRange<double>(ConstantProvider.GetDouble(1), Math.Min(advancedOptions.MaxFrequencyOfInterestValue, vibrationSettings.NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz)).ToBrivaVikRange());
		analyserDisplay.ClearData();

		// Set through the property rather than the field, so the setter's logic runs.
		ActiveScope = null;
		Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(StringLookup.GetString(31260)).Changed += OnCommonOptionChanged;

		RunSetupWizard();
		// The handler only fires on later changes, so it is called once directly to apply the
		// current advanced options.
		OnSettingChanged(advancedOptions, SettingChangedEventArgs.Empty);

		LoadExampleConfiguration();
		// The example configuration loads while the static flag is still true, and only then is
		// the flag cleared.
		advancedConfigSeeded = false;

		// Called directly so the diagnostics show the state at start-up, not only after the first
		// handler change.
		RefreshVciDiagnostics(this, EventArgs.Empty);
		ProbeChangeDuringCaptureHandling.DialogClosedManually += OnCommandClick;

		// Loaded last, so custom settings are applied after the example configuration and the
		// defaults.
		TryLoadCustomSettings();
	}

	public event SaveFileEvent? SaveFile
	{
		// Combines the new handler with a snapshot and stores it only if the field still holds
		// that snapshot; if another thread changed it meanwhile, the loop retries from the value
		// CompareExchange returned, so no concurrent add is lost.
		add
		{
			var original = saveFileRequested;
			while (true)
			{
				var oldExport = original;
				var newExport = (SaveFileEvent)Delegate.Combine(oldExport, value);
				var current = Interlocked.CompareExchange(ref saveFileRequested, newExport, oldExport);
				if (ReferenceEquals(current, oldExport))
				{
					break;
				}

				original = current;
			}
		}
		// Delegate.Remove returns null when the last handler goes, so the field can become null
		// again.
		remove
		{
			var original = saveFileRequested;
			while (true)
			{
				var oldExport = original;
				var newExport = (SaveFileEvent?)Delegate.Remove(oldExport, value);
				var current = Interlocked.CompareExchange(ref saveFileRequested, newExport, oldExport);
				if (ReferenceEquals(current, oldExport))
				{
					break;
				}

				original = current;
			}
		}
	}

	/// <summary>
	/// Same compare-and-swap pattern as SaveFile, applied to the load handlers.
	/// </summary>
	public event LoadFileEvent? OnLoadFile
	{
		add
		{
			var original = loadFileHandlers;
			while (true)
			{
				var oldExport = original;
				var newExport = (LoadFileEvent)Delegate.Combine(oldExport, value);
				var current = Interlocked.CompareExchange(ref loadFileHandlers, newExport, oldExport);
				if (ReferenceEquals(current, oldExport))
				{
					break;
				}

				original = current;
			}
		}
		remove
		{
			var original = loadFileHandlers;
			while (true)
			{
				var oldExport = original;
				var newExport = (LoadFileEvent?)Delegate.Remove(oldExport, value);
				var current = Interlocked.CompareExchange(ref loadFileHandlers, newExport, oldExport);
				if (ReferenceEquals(current, oldExport))
				{
					break;
				}

				original = current;
			}
		}
	}

	private void OnSignalRangeChanged(object sender, SelectedTimeOrDurationChangedEventArgs e)
	{
		// The requested range runs from Time to Time plus Duration, e.g. Time 2 and Duration 0.5
		// give 2 to 2.5; false is passed here, whereas the record tick passes true.
		analyserDisplay.ProcessData(new NumericRange<double>(e.Time, e.Time + e.Duration), advancedOptions.ScanTime, false, OnDataResultReady);
	}

	private void OnRecordTick(object sender, EventArgs e)
	{
		// Nothing is processed or shown until the signal range is above zero.
		if (IsSignalRangeAboveZero())
		{
			var range = interfaceManager.SignalHistory.Range;
			if (range.HasValue)
			{
				if (analyserDisplay.ProcessData(range.Value, advancedOptions.ScanTime, true, OnDataResultReady))
				{
					analysisBuffer.ResetSecondary();
				}
			}

			// Runs on every qualifying tick, whether or not the history had a range to process.
			analyserDisplay.NotifyFileName(analysisBuffer.ToString());
		}
	}

	private void OnDataResultReady(Request request, DataResult result)
	{
		// Each result runs as an AnalysisJob on the thread pool, carrying the request, this
		// analyser and the result callback, so the work does not block the caller.
		Velbebex.Common.ThreadPool.StartNew(new AnalysisJob { request = request, owner = this, resultCallback = result }.Execute, StringLookup.GetString(31281), null);
	}
}
