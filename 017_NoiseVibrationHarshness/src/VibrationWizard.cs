/*
 * Builds and runs the setup wizard for vibration analysis, and passes its results to whoever
 * subscribes to it. The constructor resolves shared services and forwards tach-controller input
 * changes. The LoadSteps event builds the ordered step list. Channel-selection results then show
 * or hide the sensor steps and rewrite the sensor setup in the shared VibrationSettings. The
 * converter can be swapped from outside at any time, and that re-wires probe-state notifications.
 * Closing, finishing or leaving from the welcome step all run one cleanup, which raises the
 * wizard-complete handlers with a flag that says whether to show the self test.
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
using MelnoZa.Common.License;
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using NoiseVibrationHarshness.Views.Tachometer.Wizard;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.VehicleTypeDefinitions;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Numerics;
using TSWizards;

/// <summary>
/// Defines the configuration wizard for vibration analysis.
/// </summary>
internal sealed class NvhSetupWizard : BaseWizard, IVehicleTypeWizard
{
    /// <summary>
    /// Shared settings object. Channel selection, sensor setup rules and calibration all change its
    /// NvhHardwareConfiguration in place.
    /// </summary>
    private readonly VibrationSettings vibrationSettings;
    private readonly IPowertrainEditor powertrainEditor;
    /// <summary>
    /// Filled after the steps are initialised, with every step that implements
    /// IDifferentialStageView, including powertrain stages. Each one receives tach input type
    /// changes through OnTachInputTypeChanged.
    /// </summary>
    private readonly List<IDifferentialStageView> tachometerSteps;
    private readonly VibrationAnalyser vibrationAnalyser;
    private readonly IServiceProvider serviceProvider;

    /// <summary>
    /// Nullable only because Dispose sets it to null. The code before disposal dereferences it with
    /// the null-forgiving operator.
    /// </summary>
    private ITachController? tachController;

    /// <summary>
    /// All step fields below stay null until WizardControl_LoadSteps runs and are set to null again
    /// in Dispose, which is why every outside entry point checks them for null.
    /// </summary>
    private DiagnosticConnectStageView? diagnosticConnectStageView;
    private TachometerSelectionStageView? tachometerSelectionStageView;
    private EcuConfigurationStageView? ecuConfigurationStageView;
    private StaticRpmConfigurationStageView? staticRpmConfigurationStageView;
    private AnalogSignalConfigurationStageView? analogSignalConfigurationStageView;
    private SensorSelectionStep? sensorSelectionStep;
    private SensorPlacementStep? sensorPlacementStep;
    private ConnectAccelerometerStep? connectAccelerometerStep;
    private WelcomeStep? welcomeStep;
    private PSConnectStage? psConnectStage;
    private ChannelSelectionStage? channelSelectionStage;
    private CompletedStageStep? completedStageStep;
    /// <summary>
    /// Current converter. SetConverter moves the IntelligentProbeStateChanged subscription from the
    /// old converter to this one, and CleanupWizard removes it.
    /// </summary>
    private Velbebex.Devices.IConverter? converter;
    private VciCommunicationHandler? vciCommunicationHandler;
    /// <summary>
    /// Kept so that a range given through SetRange before the steps exist can still be applied to
    /// the accelerometer step when the steps load.
    /// </summary>
    private NumericRange<double>? tachometerRangeMeasurement;
    /// <summary>
    /// These delegate fields back the Add/Remove handler pairs below and are replaced whole by
    /// compare-and-swap, never changed in place.
    /// </summary>
    private WizardCompleteHandler? wizardComplete;
    private Action? revertingStage;
    private Action<NVHTab>? moveToTab;
    private Action<TachInputType>? tachInputTypeChanged;
    private EventHandler? vehicleTypeChanged;
    /// <summary>
    /// False after construction and after the diagnostic stage reverts. True once the diagnostic
    /// connect stage is shown or the wizard is cleaned up.
    /// </summary>
    private bool usesVehicleCommunication;

    private readonly VehicleTypes vehicleTypes;
    private VehicleType? vehicleType;
    private IContainer? components;

    /// <summary>
    /// Initialises a new instance of <see cref="NvhSetupWizard"/>.
    /// </summary>
    /// <param name="vibrationAnalyser">The analyser.</param>
    /// <param name="serviceProvider">Provides the services for the NvhSetupWizard.</param>
    public NvhSetupWizard( VibrationAnalyser vibrationAnalyser, IServiceProvider serviceProvider )
    {
        // InitializeComponent also subscribes WizardControl_LoadSteps to LoadSteps, so the steps
        // are built later, not in this constructor.
        InitializeComponent();

        vibrationSettings = serviceProvider.GetRequiredService<VibrationSettings>();
        SetUsesVehicleCommunication( false );

        Logo = AppResources.GetImage( "wizard.png" );

        // GetRequiredService throws when a service is not registered, so each of these lookups
        // must succeed for the wizard to be constructed.
        vehicleTypes = serviceProvider.GetRequiredService<NoiseVibrationHarshness.VehicleTypeDefinitions>().VehicleTypesDefinitions;
        powertrainEditor = serviceProvider.GetRequiredService<IPowertrainEditor>();
        tachometerSteps = new List<IDifferentialStageView>();
        this.vibrationAnalyser = vibrationAnalyser;

        tachController = serviceProvider.GetRequiredService<ITachController>();
        // Tach input changes are forwarded to the handlers added through AddTachInputHandler.
        tachController.TachInputChanged += IsaTachController_TachInput;
        this.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Adds a handler without a lock. The loop reads the current delegate and combines it with the
    /// new handler. CompareExchange stores the result only if the field still holds the value that
    /// was read, and otherwise the loop retries with the newer value, so two threads adding at once
    /// can't lose each other's handlers.
    /// </summary>
    public void AddWizardCompleteHandler( WizardCompleteHandler value )
    {
        var oldValue = wizardComplete;
        WizardCompleteHandler? expected;
        do
        {
            expected = oldValue;
            var newValue = expected+value;
            // CompareExchange returns the value it found in the field, so getting back the
            // expected value means the swap took effect.
            oldValue = Interlocked.CompareExchange( ref wizardComplete, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    /// <summary>
    /// Same retry loop, but removing the handler. Removing a handler that is not present leaves the
    /// list unchanged, and removing the last one leaves the field null.
    /// </summary>
    public void RemoveWizardCompleteHandler( WizardCompleteHandler value )
    {
        var oldValue = wizardComplete;
        WizardCompleteHandler? expected;
        do
        {
            expected = oldValue;
            var newValue = expected-value;
            oldValue = Interlocked.CompareExchange( ref wizardComplete, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    /// <summary>
    /// Same compare-and-swap pattern for the handlers invoked when the diagnostic connect stage
    /// reverts.
    /// </summary>
    public void AddRevertingHandler( Action value )
    {
        var oldValue = revertingStage;
        Action? expected;
        do
        {
            expected = oldValue;
            var newValue = expected+value;
            oldValue = Interlocked.CompareExchange( ref revertingStage, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    public void RemoveRevertingHandler( Action value )
    {
        var oldValue = revertingStage;
        Action? expected;
        do
        {
            expected = oldValue;
            var newValue = expected-value;
            oldValue = Interlocked.CompareExchange( ref revertingStage, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    /// <summary>
    /// Same pattern for handlers that ask the host to switch to another NVH tab. Every step's
    /// MoveToTab is routed through OnMoveToTab to these handlers.
    /// </summary>
    public void AddMoveToTabHandler( Action<NVHTab> value )
    {
        var oldValue = moveToTab;
        Action<NVHTab>? expected;
        do
        {
            expected = oldValue;
            var newValue = expected+value;
            oldValue = Interlocked.CompareExchange( ref moveToTab, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    public void RemoveMoveToTabHandler( Action<NVHTab> value )
    {
        var oldValue = moveToTab;
        Action<NVHTab>? expected;
        do
        {
            expected = oldValue;
            var newValue = expected-value;
            oldValue = Interlocked.CompareExchange( ref moveToTab, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    /// <summary>
    /// Same pattern for handlers told about the tach controller's new input type.
    /// </summary>
    public void AddTachInputHandler( Action<TachInputType> value )
    {
        var oldValue = tachInputTypeChanged;
        Action<TachInputType>? expected;
        do
        {
            expected = oldValue;
            var newValue = expected+value;
            oldValue = Interlocked.CompareExchange( ref tachInputTypeChanged, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    public void RemoveTachInputHandler( Action<TachInputType> value )
    {
        var oldValue = tachInputTypeChanged;
        Action<TachInputType>? expected;
        do
        {
            expected = oldValue;
            var newValue = expected-value;
            oldValue = Interlocked.CompareExchange( ref tachInputTypeChanged, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    /// <summary>
    /// Same pattern for handlers raised when SelectedVehicleType changes.
    /// </summary>
    public void AddVehicleTypeChangedHandler( EventHandler value )
    {
        var oldValue = vehicleTypeChanged;
        EventHandler? expected;
        do
        {
            expected = oldValue;
            var newValue = expected+value;
            oldValue = Interlocked.CompareExchange( ref vehicleTypeChanged, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    public void RemoveVehicleTypeChangedHandler( EventHandler value )
    {
        var oldValue = vehicleTypeChanged;
        EventHandler? expected;
        do
        {
            expected = oldValue;
            var newValue = expected-value;
            oldValue = Interlocked.CompareExchange( ref vehicleTypeChanged, newValue, expected );
        } while (!ReferenceEquals( oldValue, expected ));
    }

    public bool GetUsesVehicleCommunication()
    {
        return usesVehicleCommunication;
    }

    private void SetUsesVehicleCommunication( bool value )
    {
        usesVehicleCommunication = value;
    }

    public VehicleTypes GetVehicleTypes()
    {
        return vehicleTypes;
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public VehicleType? SelectedVehicleType 
    { 
        get { return vehicleType; } 
        set
        {
            // Handlers are raised only on a real change, so assigning the current value again does
            // nothing.
            if (vehicleType != value)
            {
                vehicleType = value;
                vehicleTypeChanged?.Invoke( this, EventArgs.Empty );
            }
        }
    }

    public ITachController? GetTachController()
    {
        return tachController;
    }

    /// <summary>
    /// Dropped silently when the accelerometer step does not exist yet, because, unlike SetRange,
    /// the value is not stored.
    /// </summary>
    public void SetRangeValue( double dampedNaturalFrequency )
    {
        connectAccelerometerStep?.SetEqualiserValue( dampedNaturalFrequency );
    }

    public void SetRange( NumericRange<double> frequencyRange )
    {
        // Stored first, so WizardControl_LoadSteps can apply the range to an accelerometer step
        // that is created later.
        tachometerRangeMeasurement = frequencyRange;
        connectAccelerometerStep?.SetEqualiserRange( frequencyRange );
    }

    /// <summary>
    /// Clears only the step's equaliser history. The stored tachometerRangeMeasurement stays and is
    /// applied again if the steps are rebuilt.
    /// </summary>
    public void ClearRange()
    {
        connectAccelerometerStep?.ResetEqualiserHistory();
    }

    /// <summary>
    /// The loop returns on its first match, so this yields the first BaseStep child of PanelStep,
    /// or null when the panel holds none.
    /// </summary>
    public BaseStep? GetCurrentStep()
    {
        foreach (var step in PanelStep.Controls.OfType<BaseStep>())
        {
            return step;
        }

        return null;
    }

    public void ActivateConnectStageIfShown()
    {
        // Moves forward only while the sensor selection step is the one shown in the panel; on any
        // other step the call does nothing.
        if (sensorSelectionStep != null && GetCurrentStep() == sensorSelectionStep)
        {
            sensorSelectionStep.NavigateStepForward();
        }
    }

    internal void SetConverter( IConverter? value )
    {
        // The old converter is unsubscribed before the field is replaced, so swapping converters
        // never leaves a second IntelligentProbeStateChanged subscription.
        if (converter is not null)
        {
            converter.IntelligentProbeStateChanged -= Converter_IntelligentProbeStateChanged;
        }

        // With no converter, channel selection is disabled and the welcome step's skip is turned
        // off. Giving a converter turns both back on.
        var hasConverter = value != null;
        if (channelSelectionStage is not null)
        {
            // Only the channel stage's Enabled state goes through ExecuteOnUiThread. The connect
            // and welcome steps are updated directly on the calling thread.
            Velbebex.Windows.Forms.ControlExtensions.ExecuteOnUiThread( channelSelectionStage, () =>
            {
                channelSelectionStage!.Enabled = hasConverter;
            } );
        }
        if (psConnectStage is not null)
        {
            psConnectStage.Converter = value;
        }
        if (welcomeStep is not null)
        {
            welcomeStep.SetSkipEnabled( hasConverter );
        }

        converter = value;

        if (converter is not null)
        {
            converter.IntelligentProbeStateChanged += Converter_IntelligentProbeStateChanged;
        }
    }

    internal void SetVciHandler( VciCommunicationHandler? value )
    {
        vciCommunicationHandler = value;
    }

    protected override void OnFormClosed( FormClosedEventArgs e )
    {
        CleanupWizard(showSelfTestOnClose: false);

        base.OnFormClosed( e );
    }

    private void Converter_IntelligentProbeStateChanged()
    {
        if (channelSelectionStage is not null)
        {
            // On a probe state change the channel stage re-runs its BNC+ check, run through
            // ExecuteOnUiThread on this form.
            Velbebex.Windows.Forms.ControlExtensions.ExecuteOnUiThread( this, channelSelectionStage.RecheckBncPlus );
        }
    }

    private void OnMoveToTab( NVHTab value )
    {
        moveToTab?.Invoke( value );
    }

    private void WizardControl_LoadSteps( object? sender, EventArgs e )
    {
        // The allowed accelerometer channels are computed once, from the converter present at load
        // time. The probe predicates below reuse that list but query live probe statuses on every
        // call.
        var allowedProbes = serviceProvider.GetRequiredService<AllowedIntelligentProbes>();
        var channels = allowedProbes.GetAllowedChannelIndex( VelbebexConnectProbe.Accelerometer, converter );

        channelSelectionStage = new ChannelSelectionStage( () => HasConnectedProbe( channels, VelbebexConnectProbe.Accelerometer ),
                                                          channels,
                                                          () => HasConnectedProbe( channels, VelbebexConnectProbe.Microphone ) );
        channelSelectionStage.NotifyChanged += ChannelSelectionStage_NotifyChanged;
        channelSelectionStage.MoveToTab += OnMoveToTab;

        completedStageStep = serviceProvider.GetRequiredService<CompletedStageStep>();
        welcomeStep = new WelcomeStep( completedStageStep );
        welcomeStep.AddFinishedHandler( WelcomeStep_Finished );
        welcomeStep.MoveToTab += OnMoveToTab;
        // Reflects the converter at load time. Later SetConverter calls update this through
        // SetSkipEnabled.
        welcomeStep.SetSkipEnabled( converter is not null );

        psConnectStage = new PSConnectStage( converter, LicensePlugInNames.Nvh );
        completedStageStep.MoveToTab += OnMoveToTab;

        sensorSelectionStep = serviceProvider.GetRequiredService<SensorSelectionStep>();
        sensorSelectionStep.AddSensorInputHandler( SetNvhBoxSensorOnDisplay );
        sensorSelectionStep.MoveToTab += OnMoveToTab;

        connectAccelerometerStep = serviceProvider.GetRequiredService<ConnectAccelerometerStep>();
        // Applies a range that arrived through SetRange before this step existed.
        if (tachometerRangeMeasurement is not null)
        {
            connectAccelerometerStep.SetEqualiserRange( tachometerRangeMeasurement.Value );
        }
        connectAccelerometerStep.MoveToTab += OnMoveToTab;

        sensorPlacementStep = serviceProvider.GetRequiredService<SensorPlacementStep>();
        sensorPlacementStep.MoveToTab += OnMoveToTab;

        completedStageStep.AddFinishHandler( CompletedStageStep_Finish );
        completedStageStep.NextStep = "WizardComplete"; // no step has this name: the wizard finishes here

        // The list order is the order the wizard presents the steps, with the tacho and powertrain
        // stages inserted before the completed step.
        var steps = new List<BaseStep>
                    {
                        welcomeStep,
                        psConnectStage,
                        channelSelectionStage,
                        sensorSelectionStep,
                        connectAccelerometerStep,
                        sensorPlacementStep
                    };

        // the tacho stages host WPF views: without WPF (under Mono) the wizard goes on to the powertrain
        if (WpfSupport.IsAvailable)
        {
            steps.AddRange( LoadTachometerStages() );
        }

        steps.AddRange( powertrainEditor.GetWizardStages( OnMoveToTab, tachController ) );
        steps.Add( completedStageStep );

        // Steps are collected into tachometerSteps only after initialisation and from the full
        // list, so powertrain stages that implement the interface also receive tach type changes.
        this.InitializeWizardSteps( steps, Resources.Wizards_StepTitle );
        tachometerSteps.AddRange( steps.OfType<IDifferentialStageView>() );

        // Pushes the current input type once, so every tach-aware step starts in agreement with
        // the controller.
        OnTachInputTypeChanged( tachController!.TachometerInputType );
    }

    /// <summary>
    /// Because the method is not inlined, the JIT resolves the WPF-backed stage types it references
    /// only when the method is first called, and it is called only when WpfSupport.IsAvailable is
    /// true.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
    private IEnumerable<BaseStep> LoadTachometerStages()
    {
        tachometerSelectionStageView = serviceProvider.GetRequiredService<TachometerSelectionStageView>();
        tachometerSelectionStageView.MoveToTab += OnMoveToTab;

        ecuConfigurationStageView = serviceProvider.GetRequiredService<EcuConfigurationStageView>();
        ecuConfigurationStageView.MoveToTab += OnMoveToTab;

        diagnosticConnectStageView = serviceProvider.GetRequiredService<DiagnosticConnectStageView>();
        // Of these stages, only the diagnostic stage has extra wiring: showing it and reverting
        // from it change usesVehicleCommunication and raise this wizard's own notifications.
        diagnosticConnectStageView.RevertingStage += DiagnosticConnectStageView_RevertingStage;
        diagnosticConnectStageView.StageShown += DiagnosticConnectStageView_StageShown;
        diagnosticConnectStageView.MoveToTab += OnMoveToTab;

        analogSignalConfigurationStageView = serviceProvider.GetRequiredService<AnalogSignalConfigurationStageView>();
        analogSignalConfigurationStageView.MoveToTab += OnMoveToTab;

        staticRpmConfigurationStageView = serviceProvider.GetRequiredService<StaticRpmConfigurationStageView>();
        staticRpmConfigurationStageView.MoveToTab += OnMoveToTab;

        return new BaseStep[]
               {
                   tachometerSelectionStageView,
                   ecuConfigurationStageView,
                   diagnosticConnectStageView,
                   analogSignalConfigurationStageView,
                   staticRpmConfigurationStageView
               };
    }

    /// <summary>
    /// Returns true as soon as one listed channel reports the requested probe as connected. With no
    /// converter or no status array the result is false. A channel whose integer index is at or
    /// beyond the array length is skipped: with two listed channels and a status array of length 1,
    /// only the first channel is checked.
    /// </summary>
    private bool HasConnectedProbe( IEnumerable<ScopeChannelIndex> channels, VelbebexConnectProbe probe )
    {
        var probeStatuses = converter?.GetChannelProbeStatuses();
        if (probeStatuses is null)
        {
            return false;
        }

        foreach (var channel in channels)
        {
            if (probeStatuses.Length <= (int)channel)
            {
                continue;
            }

            var status = probeStatuses[(int)channel];
            // A missing probe name is compared as the enum's default value, and a null status
            // never matches.
            if (status is not null && status.ProbeName.GetValueOrDefault() == probe && status.IsConnected)
            {
                return true;
            }
        }

        return false;
    }

    private void ChannelSelectionStage_NotifyChanged( object? sender, InterfaceSelectedEventArgs e )
    {
        // Any interface choice marks the sensors as loaded before the steps and setup are
        // adjusted.
        sensorSelectionStep?.SetSensorsLoaded( true );

        // On a two-channel converter the visibility switch below is skipped entirely. Only the
        // sensor-setup rules run, with a SingleButton choice treated as the legacy selection.
        if (vibrationSettings.Converter is not null && vibrationSettings.Converter.ChannelCount() == 2)
        {
            UpdateSensorSetup( e.SelectedInterface == InterfaceSelection.SingleButton );
            return;
        }

        switch (e.SelectedInterface)
        {
            // ThreeButton and SingleButton show all three sensor steps and differ only in the
            // sensor setup they store.
            case InterfaceSelection.ThreeButton:
                if (sensorSelectionStep is not null)
                {
                    sensorSelectionStep.IsVisible = true;
                }

                if (connectAccelerometerStep is not null)
                {
                    connectAccelerometerStep.IsVisible = true;
                }

                if (sensorPlacementStep is not null)
                {
                    sensorPlacementStep.IsVisible = true;
                }

                vibrationSettings.NvhHardwareConfiguration.SensorSetup = SensorSetup.ThreeAxisMic;
                break;

            case InterfaceSelection.SingleButton:
                if (sensorSelectionStep is not null)
                {
                    sensorSelectionStep.IsVisible = true;
                }

                if (connectAccelerometerStep is not null)
                {
                    connectAccelerometerStep.IsVisible = true;
                }

                if (sensorPlacementStep is not null)
                {
                    sensorPlacementStep.IsVisible = true;
                }

                vibrationSettings.NvhHardwareConfiguration.SensorSetup = SensorSetup.Sensor_6_Axis;
                break;

            // BNC+ accelerometer and None hide sensor selection and accelerometer connection, keep
            // placement visible and leave the stored sensor setup unchanged.
            case InterfaceSelection.BncPlusAccelerometer:
            case InterfaceSelection.None:
                if (sensorSelectionStep is not null)
                {
                    sensorSelectionStep.IsVisible = false;
                }

                if (connectAccelerometerStep is not null)
                {
                    connectAccelerometerStep.IsVisible = false;
                }

                if (sensorPlacementStep is not null)
                {
                    sensorPlacementStep.IsVisible = true;
                }

                break;
        }
    }

    private void UpdateSensorSetup( bool legacySelected )
    {
        var sensorSetup = vibrationSettings.NvhHardwareConfiguration.SensorSetup;
        var tachInputType = tachController!.TachometerInputType;
        ApplySensorSetup( sensorSetup, tachInputType, legacySelected );
    }

    /// <summary>
    /// Maps the current setup, tach type and legacy choice to a new setup or to calibration. The
    /// rules are checked in order, and a later match overwrites newSetup. Example: Sensor_6_Axis
    /// with StaticRpm and legacy false gives ThreeAxisMic, which differs, so it is assigned.
    /// ThreeAxisMic with AnalogSignal and legacy true sets no setup but triggers calibration. A
    /// combination no rule matches, such as Sensor_6_Axis with analog tach, changes nothing.
    /// </summary>
    private void ApplySensorSetup( SensorSetup currentSetup, TachInputType tachInputType, bool legacySelected )
    {
        var isThreeAxisMic = currentSetup == SensorSetup.ThreeAxisMic;
        var isVehicleComms = currentSetup == SensorSetup.Vehicle_Comms_6_Axis;
        var isSixAxis = currentSetup == SensorSetup.Sensor_6_Axis;
        // Vehicle-communication and static RPM tach types are grouped as needing no tach input
        // channel, and the analog signal type is tested on its own.
        var needsNoTachChannel = tachInputType.UsesVehicleCommunicationInterface() || tachInputType == TachInputType.StaticRpm;
        var usesAnalogTach = tachInputType == TachInputType.AnalogSignal;
        var notLegacy = !legacySelected;

        SensorSetup? newSetup = null;
        var calibrate = false;

        if (isThreeAxisMic && needsNoTachChannel && notLegacy)
        {
            newSetup = SensorSetup.ThreeAxisMic;
        }
        if (isThreeAxisMic && usesAnalogTach && notLegacy)
        {
            newSetup = SensorSetup.ThreeAxisMic;
        }
        if (isThreeAxisMic && needsNoTachChannel && legacySelected)
        {
            newSetup = SensorSetup.Sensor_6_Axis;
        }
        if (isThreeAxisMic && usesAnalogTach && legacySelected)
        {
            calibrate = true;
        }
        if (isVehicleComms && needsNoTachChannel && notLegacy)
        {
            newSetup = SensorSetup.ThreeAxisMic;
        }
        if (isVehicleComms && needsNoTachChannel && legacySelected)
        {
            newSetup = SensorSetup.Sensor_6_Axis;
        }
        if (isSixAxis && needsNoTachChannel && notLegacy)
        {
            newSetup = SensorSetup.ThreeAxisMic;
        }
        if (isSixAxis && needsNoTachChannel && legacySelected)
        {
            newSetup = SensorSetup.Sensor_6_Axis;
        }

        // When a rule matched but the setup already equals the target, Configure() is called in
        // place of the assignment, so a match always ends in either a new SensorSetup or a
        // Configure() call.
        if (newSetup.HasValue)
        {
            var hwConfig = vibrationSettings.NvhHardwareConfiguration;
            if (hwConfig.SensorSetup != newSetup.Value)
            {
                hwConfig.SensorSetup = newSetup.Value;
            }
            else
            {
                hwConfig.Configure();
            }
        }

        if (calibrate)
        {
            CalibrateNvhHardwareConfiguration();
        }
    }

    private void DiagnosticConnectStageView_StageShown( object? sender, EventArgs e )
    {
        // Reads the input type from an ITachController resolved from the provider, not from the
        // field.
        var tachometerInputType = serviceProvider.GetRequiredService<ITachController>().TachometerInputType;

        // Set directly rather than through SetUsesVehicleCommunication. The VCI handler is told
        // whether the tach type uses the vehicle interface, and then every tach step is refreshed.
        usesVehicleCommunication = true;
        if (vciCommunicationHandler is not null)
        {
            var withReference = tachometerInputType.UsesVehicleCommunicationInterface();
            vciCommunicationHandler.SetWizardComplete(withReference);
        }

        OnTachInputTypeChanged( tachometerInputType );
    }

    private void OnTachInputTypeChanged( TachInputType tachInputType )
    {
        foreach (var tachometerStep in tachometerSteps)
        {
            tachometerStep.OnTachInputTypeChanged( tachInputType );
        }
    }

    /// <summary>
    /// Undoes the flag set when the stage was shown, then raises the reverting handlers.
    /// </summary>
    private void DiagnosticConnectStageView_RevertingStage( object? sender, EventArgs e )
    {
        usesVehicleCommunication = false;

        revertingStage?.Invoke();
    }

    private void WelcomeStep_Finished()
    {
        // Leaving from the welcome step is the only path that asks subscribers to show the self
        // test.
        CleanupWizard(showSelfTestOnClose: true);
    }

    private void CompletedStageStep_Finish( object? sender, EventArgs e )
    {
        CleanupWizard(showSelfTestOnClose: false);
    }

    /// <summary>
    /// Runs only when at least one box configuration exists. It picks the first general-mode
    /// interface with six hardware outputs and shows it on the display's box. If a three-axis
    /// sensor is available and the first box's sensor is not three-axis, that sensor is replaced. A
    /// sensor that is already three-axis is kept.
    /// </summary>
    private void CalibrateNvhHardwareConfiguration()
    {
        if (vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count > 0)
        {
            var interfaceManager = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.SensorInterfaceManager;
            var availableInterfaces = interfaceManager.GetAvailableInterfaces( NvhBoxMode.General );
            var mic3Axis = availableInterfaces.FirstOrDefault(a => a.HardwareOutputCount == 6);
            if (mic3Axis is not null)
            {
                SetNvhBoxInterfaceOnDisplay( mic3Axis );
                var availableSensors = interfaceManager.GetAvailableSensors( NvhBoxMode.General, false );
                var mic3Sensor = availableSensors.FirstOrDefault(a => a.ThreeAxis);
                if (mic3Sensor is not null)
                {
                    if (!vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[0].Sensor.ThreeAxis)
                    {
                        vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[0].Sensor = mic3Sensor;
                    }
                }
            }
        }
    }

    private void SetNvhBoxInterfaceOnDisplay( Interface interfaceSetting )
    {
        var nvhBoxes = GetNvhBoxesOnDisplay();

        // The interface is set only when exactly one box is found. With zero or several boxes
        // nothing changes.
        if (nvhBoxes.Count == 1)
        {
            nvhBoxes[0].Interface = interfaceSetting;
        }
    }

    private List<NVHBox> GetNvhBoxesOnDisplay()
    {
        // Searches the analyser's control tree and returns an empty list when no NVHBoxContainer
        // is found.
        var container = MelnoZa.Common.Controls.ControlSearching.FindChildControlOfType<NVHBoxContainer>(vibrationAnalyser);
        return container is not null
                   ? MelnoZa.Common.Controls.ControlSearching.FindChildControlsOfType<NVHBox>(container)
                   : [];
    }

    private void SetNvhBoxSensorOnDisplay( int nvhBoxIndex, SensorInput sensor )
    {
        // The index is not range-checked here, so the sensor step must pass an index valid for
        // NvhBoxConfigurations.
        vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxIndex].Sensor = sensor;
    }

    private void IsaTachController_TachInput( object? sender, EventArgs e )
    {
        // The pattern variable hides the field of the same name, and senders that are not an
        // ITachController are ignored.
        if (sender is ITachController tachController)
        {
            tachInputTypeChanged?.Invoke( tachController.TachometerInputType );
        }
    }

    /// <summary>
    /// Clears the steps, drops the probe-state subscription and sets usesVehicleCommunication to
    /// true before notifying. The handler is copied to a local first, so a removal on another
    /// thread between the null check and the call can't make the call fail.
    /// </summary>
    private void CleanupWizard( bool showSelfTestOnClose = false )
    {
        Steps.Clear();

        if (converter is not null)
        {
            converter.IntelligentProbeStateChanged -= Converter_IntelligentProbeStateChanged;
        }

        SetUsesVehicleCommunication( true );
        var wComplete = wizardComplete;
        if (wComplete is not null)
        {
            wComplete.Invoke( showSelfTestOnClose );
        }
    }

    protected override void Dispose( bool disposing )
    {
        // Child steps and components are disposed only on the disposing path, while clearing the
        // list and the null assignments below happen on both paths.
        if (disposing)
        {
            welcomeStep?.Dispose();
            psConnectStage?.Dispose();
            channelSelectionStage?.Dispose();
            completedStageStep?.Dispose();
            powertrainEditor.DisposeWizardStages();
            components?.Dispose();
        }

        tachometerSteps.Clear();

        tachController = null;
        diagnosticConnectStageView = null;
        tachometerSelectionStageView = null;
        ecuConfigurationStageView = null;
        staticRpmConfigurationStageView = null;
        analogSignalConfigurationStageView = null;
        sensorSelectionStep = null;
        sensorPlacementStep = null;
        connectAccelerometerStep = null;
        welcomeStep = null;
        psConnectStage = null;
        channelSelectionStage = null;
        completedStageStep = null;

        base.Dispose( disposing );
    }

    /// <summary>
    /// Sets the fixed form size, hides the top banner and help button, and wires LoadSteps so the
    /// steps are built by WizardControl_LoadSteps.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        // 
        // NvhSetupWizard
        // 
        ImeMode =  ImeMode.NoControl;
        AutoScaleDimensions = new SizeF( 12F, 13F );
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size( 800, 455 );
        MaximizeBox = false;
        ShowIcon = false;
        Name = Resources.VibrationWizard_Name;
        Size = new Size( 816, 494 );
        Text = "";
        Title = "";
        LoadSteps += WizardControl_LoadSteps;
        // 
        // wizardTop1
        // 
        WizardTop.Size = new Size( 800, 42 );
        WizardTop.Visible = false;
        // 
        // panelStep
        // 
        PanelStep.BackColor =  SystemColors.Control;
        PanelStep.Location =  new Point( 0, 296 );
        PanelStep.Size =  new Size( 800, 200 );
        ResumeLayout( false );
        // 
        // helpButton1
        // 
        _helpButton.Location =  new Point( 326, 134 );
        _helpButton.Size =  new Size( 140, 30 );
        _helpButton.Visible =  false;
    }

    /// <summary>
    /// The flag is true only when the wizard ends from the welcome step; finishing on the completed
    /// step or closing the form passes false.
    /// </summary>
    public delegate void WizardCompleteHandler( bool showSelfTestOnClose );
}
