/*
 * Builds the propshaft balancing setup wizard. The constructor creates the stages and puts them in
 * order, then adds config-specific stages chosen by the runtime type of the balance config.
 * Interface selection is shared with the accelerometer signal-strength, opto-connect and
 * magnet-connection stages. Once all stages exist, controller, plug-in and converter events are
 * wired to them. A converter change moves the probe-state handler to the new converter and hands
 * the converter to the stages that use hardware. Dispose undoes that wiring, then disposes the
 * steps and the controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.License;
using MelnoZa.Common.Security;
using MelnoZa.Common.WizardSteps;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Windows.Forms;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Wizard.Stages;
using PropshaftBalancing.Wizard.Utils;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using TSWizards;

namespace PropshaftBalancing.Wizard;

public partial class BalanceSetupWizard : BaseWizard
{
    private readonly IConverterChanged _plugIn;
    /// <summary>
    /// Given to the accelerometer signal-strength stage as its signal quality range, from 6 to 10.
    /// </summary>
    private readonly RangeD _signalQualityRange = new RangeD(6, 10);
    private readonly PSConnectStage _psConnectStage;
    private readonly InterfaceSelectionStage _interfaceSelectionStage;
    private readonly SensorSignalStrengthStageBalancing _signalStrengthAccelerometerStage;
    private readonly OptoSignalStrengthStage _signalStrengthOptoStage;
    private readonly RPMStage _rpmStage;
    private readonly OptoConnectStage _optoConnectStage;
    private readonly MagnetConnectionStage _magnetConnectionStage;

    private BaseDeviceController? _controller;
    private IBalanceConfig _config;
    private IContainer? components;

    public BalanceSetupWizard(IConverterChanged plugIn, IBalanceConfig config, BaseDeviceController controller,
        AllowedIntelligentProbes allowedIntelligentProbes)
    {
        // The controller is used just below for its converter and later for event subscription, so
        // a null argument fails here, before any stage is built.
        ArgumentNullException.ThrowIfNull(controller);

        InitializeComponent();

        Logo = AppResources.GetImage(Strings.PillarLogTranspa);
        Icon = AppResources.GetIcon(Strings.IDI_PillarIcon);

        // The parse result is ignored: if the feature text does not parse, oemType keeps its
        // default value.
        Enum.TryParse(FeaturesLookup.GetInstance().GetFeature(Strings.OEM), out OemType oemType);
        bool isVariance = oemType == OemType.PlenX;

        _plugIn = plugIn;
        Config = config;
        _controller = controller;

        _psConnectStage = new PSConnectStage(LicensePlugInNames.PropshaftBalancing);

        var mountStage = new MountAccelerometerStage(Config);
        IEnumerable<ScopeChannelIndex> allowedChannels =
            allowedIntelligentProbes.GetAllowedChannelIndex(VelbebexConnectProbe.qdIepeBnc, _controller.Converter);
        // The lambda defers the adaptor check until the stage calls it, but the allowed channels
        // are computed once, from the converter present at construction.
        _interfaceSelectionStage = new InterfaceSelectionStage(() => IsAccelerometerAdaptorConnected(allowedChannels), allowedChannels);

        _signalStrengthAccelerometerStage = new SensorSignalStrengthStageBalancing(_interfaceSelectionStage);
        _signalStrengthAccelerometerStage.UpdateSignalQualityRange(_signalQualityRange);

        _optoConnectStage = new OptoConnectStage(_interfaceSelectionStage);

        var mountOptoStage = new MountOptoStage(Config);

        _signalStrengthOptoStage = new OptoSignalStrengthStage();

        _magnetConnectionStage = new MagnetConnectionStage(_interfaceSelectionStage);

        // The wizard shows steps in list order: the optional weight description, then the
        // connection, signal and mount stages, then the config-specific stages, then notes, RPM
        // and completion.
        var conditionalSteps = new List<BaseStep>();

        // The weight description step appears only for the PlenX OEM combined with a nut placement
        // config.
        if (isVariance && Config is INutPlacementBalanceConfig)
        {
            conditionalSteps.Add(new WeightDescriptionStep());
        }

        conditionalSteps.AddRange([_psConnectStage, _interfaceSelectionStage, _signalStrengthAccelerometerStage,
            _magnetConnectionStage,
            mountStage, _optoConnectStage, _signalStrengthOptoStage, mountOptoStage]);


        // The config's runtime type selects the extra stages. A config that implements neither
        // interface throws, so the wizard cannot be built for any other config kind.
        if (Config is INutPlacementBalanceConfig nutPlacementConfig)
        {
            var noOfBoltsStage = new NoOfBoltsStage(nutPlacementConfig);
            var nutPlacementConfigStage = new NutPlacementConfigStage(nutPlacementConfig);

            conditionalSteps.AddRange([nutPlacementConfigStage, noOfBoltsStage]);
        }
        else if (Config is IJubileeWeightBalanceConfig jubileeWeightConfig)
        {
            var weightConfigStage = new JubileeWeightConfigStage(jubileeWeightConfig);
            var jubileeShaftDiamStage = new JubileeShaftDiamStage(jubileeWeightConfig);

            conditionalSteps.AddRange([weightConfigStage, jubileeShaftDiamStage]);
        }
        else
        {
            throw new NotImplementedException();
        }

        var completedStep = new BalanceCompletedStep();
        var balanceNotesStage = new BalancingNotesStage();
        _rpmStage = new RPMStage(Config);

        conditionalSteps.AddRange([balanceNotesStage, _rpmStage, completedStep]);

        // Registers the ordered steps with the base wizard under the balancer title.
        this.InitializeWizardSteps(conditionalSteps, Strings.balancerWizardTitle);

        // this has to be after all the wizard steps are created
        ListenForIEPEConnections();
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public IBalanceConfig Config
    {
        get => _config;
        private set => _config = value;
    }

    /// <summary>
    /// Handler for the plug-in's ConverterChanged event. The probe-state handler is detached from
    /// the old converter before the swap, so only the current converter triggers interface
    /// rechecks. The new converter is then passed to every stage that reads hardware.
    /// </summary>
    private void UpdateConverter(IConverter? converter)
    {
        BaseDeviceController? controller = _controller;

        IConverter? oldConverter = controller.Converter;
        if (oldConverter is not null)
        {
            oldConverter.IntelligentProbeStateChanged -= DoInspectionProbeConnectedChanged;
        }

        controller.Converter = converter;

        _psConnectStage.Converter = converter;
        _optoConnectStage.Converter = converter;
        _signalStrengthAccelerometerStage.Converter = converter;
        _rpmStage.SetHardware(converter);
        _signalStrengthOptoStage.SetHardware(converter);
        
        if (converter != null)
        {
            converter.IntelligentProbeStateChanged += DoInspectionProbeConnectedChanged;
        }
    }

    /// <summary>
    /// Runs the BNC recheck through ExecuteOnUiThread so the interface selection stage's controls
    /// are updated on the UI thread.
    /// </summary>
    private void DoInspectionProbeConnectedChanged()
    {
        this.ExecuteOnUiThread(_interfaceSelectionStage.RecheckBncPlus);
    }

    /// <summary>
    /// Handlers refer to the stage fields, so this runs only after every stage is constructed.
    /// </summary>
    private void ListenForIEPEConnections()
    {
        if (_plugIn != null)
        {
            _plugIn.ConverterChanged += UpdateConverter;
        }

        IConverter? converter = _controller.Converter;
        if (converter is not null)
        {
            converter.IntelligentProbeStateChanged += DoInspectionProbeConnectedChanged;
        }

        // Min/max updates feed the accelerometer quality display, while each raw data block goes
        // to both the opto and RPM stages.
        _controller.NewMinMax += _signalStrengthAccelerometerStage.SetVibrationSignalQuality;
        _controller.NewData += _signalStrengthOptoStage.ProcessNewData;
        _controller.NewData += _rpmStage.ProcessNewData;
    }

    /// <summary>
    /// Removes exactly the handlers added in ListenForIEPEConnections. It must run before the
    /// controller reference is cleared in Dispose.
    /// </summary>
    private void StopListeningForIEPEConnections()
    {
        if (_plugIn != null)
        {
            _plugIn.ConverterChanged -= UpdateConverter;
        }

        IConverter? converter = _controller?.Converter;
        if (converter is not null)
        {
            converter.IntelligentProbeStateChanged -= DoInspectionProbeConnectedChanged;
        }

        _controller.NewMinMax -= _signalStrengthAccelerometerStage.SetVibrationSignalQuality;
        _controller.NewData -= _signalStrengthOptoStage.ProcessNewData;
        _controller.NewData -= _rpmStage.ProcessNewData;
    }

    /// <summary>
    /// Events are unsubscribed before the steps are disposed, so no device callback reaches a step
    /// that is being torn down.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            StopListeningForIEPEConnections();
            if (Steps != null)
            {
                // Steps are enumerated as dictionary entries, and each step is fetched again by
                // its key string before being disposed.
                foreach (DictionaryEntry stepItem in Steps)
                {
                    string key = stepItem.Key.ToString();
                    if (key != null)
                    {
                        BaseStep temp = Steps[key];
                        temp?.Dispose();
                    }
                }
            }
            _controller?.Dispose();
            _controller = null;
            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(BalanceSetupWizard));
        SuspendLayout();
        // 
        // WizardTop
        // 
        resources.ApplyResources(WizardTop, nameof(WizardTop));
        // 
        // Cancel
        // 
        resources.ApplyResources(Cancel, nameof(Cancel));
        // 
        // Back
        // 
        resources.ApplyResources(Back, nameof(Back));
        // 
        // Next
        // 
        resources.ApplyResources(Next, nameof(Next));
        // 
        // PanelStep
        // 
        PanelStep.BackColor = System.Drawing.SystemColors.Control;
        resources.ApplyResources(PanelStep, nameof(PanelStep));
        // 
        // BalanceSetupWizard
        // 
        resources.ApplyResources(this, "$this");
        Name = nameof(BalanceSetupWizard);
        ResumeLayout(false);
    }
}
