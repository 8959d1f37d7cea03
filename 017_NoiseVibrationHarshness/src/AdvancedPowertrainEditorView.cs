/*
 * A WinForms control for editing a vehicle powertrain. Its combo boxes, numeric fields and tire
 * boxes are bound to a view model through one root BindingSource. Five child binding sources hang
 * off that root and feed the lists in the make, model, model code, engine and gearbox combo boxes.
 * Selections the user commits are pushed back to the view model by handlers, and the view model's
 * PropertyChanged event drives the road speed warning, which combos are enabled and which gear
 * ratio fields are enabled. The control also builds three wizard steps from sub view models and
 * listens to a tach controller. The last gear the tach reports is saved and restored as XML,
 * together with three of the selected combo box indices.
 */
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TSWizards;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using QuavoRix;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.Wizards;

/// <summary>
/// Acts both as the powertrain editor page and as the provider of wizard stages. It keeps the tach
/// subscription and the stage objects so that DisposeWizardStages and Dispose can undo them.
/// </summary>
internal sealed class AdvancedPowertrainEditorView : UserControl, IWizardStages, IPowertrainEditor
{
    /// <summary>
    /// Used only when the gearing stage is built, where it is passed to that step.
    /// </summary>
    private readonly IOemFeatures _oemFeatures;

    #region Wizard 

    /// <summary>
    /// The wizard steps stay null until GetWizardStages runs, and are set back to null by
    /// DisposeWizardStages.
    /// </summary>
    private TireStageStep _tireStage;
    private VehicleInformationStep _vehicleInfoStage;
    private GearingStageStep _gearingStage;
    /// <summary>
    /// Tach controller received in GetWizardStages. It is kept so Dispose can remove the two event
    /// handlers added there.
    /// </summary>
    private ITachController _tach;

    #endregion

    /// <summary>
    /// The current view model, which can be null. Every handler and helper below checks it before
    /// using it, so a view without a model simply ignores events.
    /// </summary>
    private AdvancedPowertrainEditorViewModel _viewModel;
    /// <summary>
    /// Last gear reported by the tach's GearChanged event or restored by LoadFromXml. No control
    /// shows it; it is only written back out by SaveXml.
    /// </summary>
    private int _deferdCurrentGear;

    private IContainer components;
    private GroupBoxDoubleBuffered gearBoxGroupBox;
    private Label labelDifferentialRatio;
    private NumericUpDown numericUpDownRearDifRatio;
    private Label label47;
    private NumericUpDown numericUpDownFinalDriveAxle5_6;
    private Label labelGear8;
    private NumericUpDown numericUpDownTransaxelGearRatio8;
    private Label labelTransferRatio;
    private NumericUpDown numericUpDownTransferRatio;
    private Label labelGear;
    private NumericUpDown numericUpDownGears;
    private Label labelGears;
    private Label label35;
    private TextBox textBoxTransmissionType;
    private Label label33;
    private NumericUpDown numericUpDownTransaxelGearRatio7;
    private Label label32;
    private NumericUpDown numericUpDownTransaxelGearRatio6;
    private Label labelGear5;
    private NumericUpDown numericUpDownTransaxelGearRatio5;
    private Label label30;
    private NumericUpDown numericUpDownTransaxelGearRatio4;
    private Label labelGear3;
    private NumericUpDown numericUpDownTransaxelGearRatio3;
    private Label labelGear2;
    private NumericUpDown numericUpDownTransaxelGearRatio2;
    private Label labelGear1;
    private NumericUpDown numericUpDownFinalDriveAxle1_4;
    private Label labelFinalDriveAxle;
    private NumericUpDown numericUpDownTransaxelGearRatio1;
    private Label labelRatio;
    private GroupBoxDoubleBuffered groupBoxCarPullyDiameters;
    private Button helpButton;
    private NumericUpDown numericUpDownACCompressorPulley;
    private Label label26;
    private NumericUpDown numericUpDownPowerSteeringPulley;
    private Label label25;
    private NumericUpDown numericUpDownAlternatorPulley;
    private Label label24;
    private NumericUpDown numericUpDownWaterPumpPulley;
    private Label label23;
    private NumericUpDown numericUpDownCrankshaftPulley;
    private Label labelCrankshaftPulley;
    private GroupBoxDoubleBuffered groupBoxCarMakeModel;
    private Label label45;
    private ComboBox comboBoxModelCode;
    private ComboBox comboBoxEngineCode;
    private Label labelEngineType;
    private Label label16;
    private NumericUpDown numericUpDownNumberOfCyclinders;
    private TextBox textBoxPowertrain;
    private Label labelPowertrain;
    private Label label21;
    private NumericUpDown numericUpDownYear;
    private Label label15;
    private ComboBox powertrainMakeComboBox;
    private Label label20;
    private ComboBox comboBoxCarModel;
    private Label labelEngineConfiguration;
    private TextBox textBoxEngineConfiguration;
    private Button newVehicleButton;
    private Label label2;
    private TyreSelectionTextBox _frontTyreSelectionTextBox;
    private ErrorProvider errorProvider;
    private ComboBox comboBoxGearboxCode;
    private Label _labelGearBoxCode;
    private Label labelRearTire;
    private TyreSelectionTextBox _rearTyreSelectionTextBox;
    private Label lblRoadSpeedWarning;
    private TableLayoutPanel tableLayoutPanelTransmission;
    private Label labelgearRatio;
    private Label labelFrontTire;
    private BindingSource powertrainEditorViewModelBindingSource;
    private BindingSource makesBindingSource;
    private BindingSource modelsBindingSource;
    private BindingSource modelCodesBindingSource;
    private BindingSource engineCodesBindingSource;
    private BindingSource gearboxCodesBindingSource;

    /// <summary>
    /// The order matters here: InitializeComponent creates the controls that SetDisplayText and
    /// SetViewModel then touch. The Disposed handler removes the view model subscription when the
    /// control goes away.
    /// </summary>
    public AdvancedPowertrainEditorView(AdvancedPowertrainEditorViewModel viewModel, IOemFeatures oemFeatures)
    {
        _oemFeatures = oemFeatures;
        InitializeComponent();
        SetDisplayText();
        SetViewModel(viewModel);
        Disposed += OnDisposed;
    }

    private AdvancedPowertrainEditorViewModel GetViewModel() => _viewModel;

    /// <summary>
    /// The old view model is unhooked first so it stops driving this view. Assigning the root
    /// DataSource also refreshes the five list binding sources, because their DataSource is this
    /// root. With null, only the unhook and the DataSource change happen, and the group boxes keep
    /// their current enabled state.
    /// </summary>
    public void SetViewModel(AdvancedPowertrainEditorViewModel value)
    {
        if (_viewModel is not null) _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        _viewModel = value;

        powertrainEditorViewModelBindingSource.DataSource = value;

        if (GetViewModel() is not null)
        {
            _frontTyreSelectionTextBox.TyreCorrectionFactorsLookup = GetViewModel().TireCorrectionFactorsLookup;
            _rearTyreSelectionTextBox.TyreCorrectionFactorsLookup = GetViewModel().TireCorrectionFactorsLookup;
            SetTransmissionEnabled();
            // All three group boxes start disabled in InitializeComponent. They are enabled here
            // only once a non-null view model is in place.
            groupBoxCarMakeModel.Enabled = gearBoxGroupBox.Enabled = groupBoxCarPullyDiameters.Enabled = true;

            GetViewModel().PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    /// <summary>
    /// Compares the make combo's current item text with the Custom resource string. A null
    /// selection yields null, which differs from that string, so it counts as a selected vehicle.
    /// </summary>
    public bool IsVehicleSelected => powertrainMakeComboBox.SelectedItem?.ToString() != Resources.PowertrainMake_Custom;

    /// <summary>
    /// Implemented explicitly so the interface's Name simply reads and writes Control.Name.
    /// </summary>
    string IPowertrainEditor.Name
    {
        get => base.Name;
        set => base.Name = value;
    }

    private int GetDeferredCurrentGear() => _deferdCurrentGear;

    private void SetDeferredCurrentGear(int currentGear)
    {
        _deferdCurrentGear = currentGear;
    }

    /// <summary>
    /// FindString returns the first item that starts with the given text, or -1 if none does. The
    /// combos are set in order, and the method throws at the first miss. For example, if the make
    /// and model are found but the model code is not, the first two combos keep their new
    /// selections. Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
    /// commit handlers below do not run here.
    /// </summary>
    public void SelectPowertrain(IPowertrain powertrain)
    {
        var index = powertrainMakeComboBox.FindString(powertrain.Model.Make);
        if (index == -1) throw new PowertrainNotFoundException();
        powertrainMakeComboBox.SelectedIndex = index;

        index = comboBoxCarModel.FindString(powertrain.Model.Name);
        if (index == -1) throw new PowertrainNotFoundException();
        comboBoxCarModel.SelectedIndex = index;

        index = comboBoxModelCode.FindString(powertrain.Model.Code);
        if (index == -1) throw new PowertrainNotFoundException();
        comboBoxModelCode.SelectedIndex = index;

        index = comboBoxEngineCode.FindString(powertrain.Engine.Code);
        if (index == -1) throw new PowertrainNotFoundException();
        comboBoxEngineCode.SelectedIndex = index;

        index = comboBoxGearboxCode.FindString(powertrain.Transmission.Code);
        if (index == -1) throw new PowertrainNotFoundException();
        comboBoxGearboxCode.SelectedIndex = index;
    }

    /// <summary>
    /// Writes the make, model and model code indices and the deferred gear under a powertrainEditor
    /// element. If a combo has no selection, its index is written as -1.
    /// </summary>
    public void SaveXml(XmlWriter element)
    {
        element.WriteStartElement("powertrainEditor");

        // State
        QuavoRix.XmlDocumentTools.WriteElement(element, "powertrainMakeSelectedIndex", powertrainMakeComboBox.SelectedIndex);
        QuavoRix.XmlDocumentTools.WriteElement(element, "powertrainModelSelectedIndex", comboBoxCarModel.SelectedIndex);
        QuavoRix.XmlDocumentTools.WriteElement(element, "powertrainModelCodeSelectedIndex", comboBoxModelCode.SelectedIndex);
        QuavoRix.XmlDocumentTools.WriteElement(element, "currentGear", GetDeferredCurrentGear());
        element.WriteEndElement();
    }

    /// <summary>
    /// Reads the three indices and the gear, passing 0 as the fallback value. The indices are
    /// applied through Invoke, so the combos are changed on their UI thread and this call blocks
    /// until that finishes. Any exception is logged and swallowed. If Invoke throws, the deferred
    /// gear is left at its previous value.
    /// </summary>
    public void LoadFromXml(XmlNode element)
    {
        Velbebex.Common.Tracer.WriteInfo(StringLookup.itb(17487));
        try
        {
            var node = element.SelectSingleNode("powertrainEditor");

            // State
            var currentGear = QuavoRix.XmlDocumentTools.ReadElement(node, "currentGear", 0);
            var powertrainMakeSelectedIndex = QuavoRix.XmlDocumentTools.ReadElement(node, "powertrainMakeSelectedIndex", 0);
            var powertrainModelSelectedIndex = QuavoRix.XmlDocumentTools.ReadElement(node, "powertrainModelSelectedIndex", 0);
            var powertrainModelCodeSelectedIndex = QuavoRix.XmlDocumentTools.ReadElement(node, "powertrainModelCodeSelectedIndex", 0);
            Invoke(new MethodInvoker(() =>
            {
                // Make, then model, then model code, each clamped by SetComboBoxSelectedIndex.
                SetComboBoxSelectedIndex(powertrainMakeComboBox, powertrainMakeSelectedIndex);
                SetComboBoxSelectedIndex(comboBoxCarModel, powertrainModelSelectedIndex);
                SetComboBoxSelectedIndex(comboBoxModelCode, powertrainModelCodeSelectedIndex);
            }));
            SetDeferredCurrentGear(currentGear);
        }
        catch (Exception ex)
        {
            Velbebex.Common.Tracer.WriteInfo("Exception During load tracks and transportation info");
            Velbebex.Common.Tracer.WriteExceptionAsInfo(ex);
        }
    }

    /// <summary>
    /// Returns an empty set if no view model is set. Otherwise it subscribes to the tach and
    /// creates the three steps, and the caller's tabChanged callback is wired to the vehicle-info
    /// and tire steps' MoveToTab events. Calling it again creates new steps and adds the handlers
    /// to the tach a second time.
    /// </summary>
    public IEnumerable<BaseStep> GetWizardStages(Action<NVHTab> tabChanged, ITachController tachController)
    {
        if (GetViewModel() is null) return Array.Empty<BaseStep>();
        _tach = tachController;

        // These two subscriptions are removed only in Dispose(bool).
        _tach.TachInputChanged += OnTachInputChanged;
        _tach.GearChanged += OnTachGearChanged;

        _vehicleInfoStage = new VehicleInformationStep(GetViewModel().VehicleInformationStageViewModel);
        _vehicleInfoStage.MoveToTab += tabChanged;
        _gearingStage = new GearingStageStep(GetViewModel().GearingStageViewModel, _oemFeatures);
        // The gearing step manages its own tach subscription, which DisposeWizardStages undoes.
        _gearingStage.SubscribeToTach(_tach);
        _tireStage = new TireStageStep(GetViewModel().TireStageViewModel);
        _tireStage.MoveToTab += tabChanged;

        // Steps are returned in wizard order: vehicle information, gearing, then tires.
        return
        [
            _vehicleInfoStage,
            _gearingStage,
            _tireStage
        ];
    }
    public void TabChanged(NVHTab oldTab, NVHTab newTab) { }

    /// <summary>
    /// The gearing step is unsubscribed from the tach before it is disposed. Each field is set to
    /// null afterwards so that a later Dispose(bool) skips the steps already released here.
    /// </summary>
    public void DisposeWizardStages()
    {
        if (_tach is not null) _gearingStage?.UnsubscribeFromTach(_tach);
        _gearingStage?.Dispose(); _gearingStage = null;
        _vehicleInfoStage?.Dispose(); _vehicleInfoStage = null;
        _tireStage?.Dispose(); _tireStage = null;
    }

    /// <summary>
    /// Any index other than -1 that is below the item count is kept; -1 or an index too large falls
    /// back to 0. With 3 items: 2 stays 2, while 5 and -1 both become 0. With no items, assigning 0
    /// throws, and LoadFromXml's catch absorbs that.
    /// </summary>
    private static void SetComboBoxSelectedIndex(ComboBox comboBox, int selectedIndex)
    {
        comboBox.SelectedIndex = selectedIndex != -1 && comboBox.Items.Count > selectedIndex ? selectedIndex : 0;
    }

    /// <summary>
    /// Only the input type is copied into the view model. Senders that are not an ITachController
    /// are ignored.
    /// </summary>
    private void OnTachInputChanged(object sender, EventArgs e)
    {
        if (sender is not ITachController tachController) return;
        if (GetViewModel() is null) return;
        GetViewModel().TachometerInputType = tachController.TachometerInputType;
    }
    /// <summary>
    /// Only records the gear so SaveXml can persist it. Nothing on screen changes.
    /// </summary>
    private void OnTachGearChanged(object sender, EventArgs e)
    {
        if (sender is not ITachController tachController) return;
        SetDeferredCurrentGear(tachController.CurrentGear);
    }

    /// <summary>
    /// Runs only when the user commits a pick, not when code changes the selection. A null item is
    /// mapped to an empty string so the view model never receives null. The model, model code,
    /// engine and gearbox handlers below follow the same pattern.
    /// </summary>
    private void OnPowertrainMakeCommitted(object sender, EventArgs e)
    {
        var viewModel = GetViewModel(); if (viewModel is null) return;
        viewModel.SelectedMake = (string)powertrainMakeComboBox.SelectedItem ?? string.Empty;
    }

    private void OnModelChanged(object? sender, EventArgs e)
    {
        var viewModel = GetViewModel(); if (viewModel is null) return;
        viewModel.SelectedModel = (string)comboBoxCarModel.SelectedItem ?? string.Empty;
    }

    private void OnModelCodeChanged(object? sender, EventArgs e)
    {
        var viewModel = GetViewModel(); if (viewModel is null) return;
        viewModel.SelectedModelCode = (string)comboBoxModelCode.SelectedItem ?? string.Empty;
    }

    private void OnEngineCodeCommitted(object? sender, EventArgs e)
    {
        var viewModel = GetViewModel(); if (viewModel is null) return;
        viewModel.SelectedEngineCode = (string)comboBoxEngineCode.SelectedItem ?? string.Empty;
    }

    private void OnGearboxCodeCommitted(object? sender, EventArgs e)
    {
        var viewModel = GetViewModel(); if (viewModel is null) return;
        viewModel.SelectedTransmissionCode = (string)comboBoxGearboxCode.SelectedItem ?? string.Empty;
    }

    private void OnHelpClicked(object? sender, EventArgs e)
    {
        InformationDisplayController.ShowGenericPulleyHelp(this);
    }

    /// <summary>
    /// Property names are matched as literal strings, so they must match the view model's property
    /// names exactly. A renamed property would simply stop updating the view.
    /// </summary>
    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (GetViewModel() is null) return;

        if (e.PropertyName == "RoadSpeedWarningVisible")
        {
            lblRoadSpeedWarning.Visible = GetViewModel().RoadSpeedWarningVisible;
        }
        else if (e.PropertyName == "SelectionEnabled")
        {
            // A chained assignment gives all five selection combos the same enabled state.
            powertrainMakeComboBox.Enabled = comboBoxCarModel.Enabled = comboBoxModelCode.Enabled =
                comboBoxEngineCode.Enabled = comboBoxGearboxCode.Enabled = GetViewModel().SelectionEnabled;
        }
        else if (e.PropertyName == "GearCount")
        {
            SetTransmissionEnabled();
        }
    }

    /// <summary>
    /// Each ratio field is enabled when GearCount is at least its gear number. For example,
    /// GearCount 5 enables ratios 1 to 5 and disables 6 to 8, and GearCount 0 disables all eight.
    /// The gear count field itself is capped at 8 in InitializeComponent.
    /// </summary>
    private void SetTransmissionEnabled()
    {
        if (GetViewModel() is null) return;
        numericUpDownTransaxelGearRatio1.Enabled = GetViewModel().GearCount >= 1; // 1st gear
        numericUpDownTransaxelGearRatio2.Enabled = GetViewModel().GearCount >= 2; // 2nd gear
        numericUpDownTransaxelGearRatio3.Enabled = GetViewModel().GearCount >= 3; // 3rd gear
        numericUpDownTransaxelGearRatio4.Enabled = GetViewModel().GearCount >= 4; // 4th gear
        numericUpDownTransaxelGearRatio5.Enabled = GetViewModel().GearCount >= 5; // 5th gear
        numericUpDownTransaxelGearRatio6.Enabled = GetViewModel().GearCount >= 6; // 6th gear
        numericUpDownTransaxelGearRatio7.Enabled = GetViewModel().GearCount >= 7; // 7th gear
        numericUpDownTransaxelGearRatio8.Enabled = GetViewModel().GearCount >= 8; // 8th gear
    }

    /// <summary>
    /// The dialog is disposed by the using declaration. If the result is not OK, nothing happens. A
    /// null powertrain, or one that AddDistinct rejects, shows the "already exists" message. Only a
    /// new powertrain that is accepted leads to the database being written back by SaveXml.
    /// </summary>
    private void OnAddNewCarCommitted(object? sender, EventArgs e)
    {
        if (GetViewModel() is null) return;
        // lets try and add a new car...
        using var dialog = new AddNewVehicleDialog(GetViewModel().PowertrainDatabase, GetViewModel().TireCorrectionFactorsLookup);
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            if (dialog.Powertrain is null || !GetViewModel().PowertrainDatabase.AddDistinct(dialog.Powertrain))
            {
                MessageBox.Show(Resources.DatabaseUserControl_NewVehicleCreated_The_car_details_already_exist,
                    Resources.DatabaseUserControl_NewVehicleCreated_Error_Adding_Car);
            }
            else
            {
                GetViewModel().PowertrainDatabase.SaveXml();
            }
        }
    }
    /// <summary>
    /// Replaces the designer text set in InitializeComponent with resource strings, so it must run
    /// after InitializeComponent.
    /// </summary>
    private void SetDisplayText()
    {
        // Groupboxes.
        gearBoxGroupBox.Text = Resources.AdvancedPowertrainEditorView_Transmission;
        groupBoxCarPullyDiameters.Text = Resources.AdvancedPowertrainEditorView_PulleyDiameters;
        groupBoxCarMakeModel.Text = Resources.AdvancedPowertrainEditorView_CarMakeModel;

        // LABELS
        labelEngineConfiguration.Text = Resources.AdvancedPowertrainEditorView_EngineConfiguration;
        lblRoadSpeedWarning.Text = Resources.AdvancedPowertrainEditorView_RoadSpeedWarning;
        labelRatio.Text = Resources.AdvancedPowertrainEditorView_Ratio;
        labelPowertrain.Text = Resources.AdvancedPowertrainEditorView_Powertrain;
        label20.Text = Resources.AdvancedPowertrainEditorView_Model;
        label15.Text = Resources.AdvancedPowertrainEditorView_Make;
        label2.Text = Resources.AdvancedPowertrainEditorView_TireSizes;
        labelRearTire.Text = Resources.AdvancedPowertrainEditorView_RearTire;
        labelFrontTire.Text = Resources.AdvancedPowertrainEditorView_FontTire;
        label47.Text = Resources.AdvancedPowertrainEditorView_GearRatios5to8;
        labelgearRatio.Text = Resources.AdvancedPowertrainEditorView_GearRatios1to4;
        labelFinalDriveAxle.Text = Resources.AdvancedPowertrainEditorView_FinalDriveAxle;
        labelGears.Text = Resources.AdvancedPowertrainEditorView_Gears;
        labelGear.Text = Resources.AdvancedPowertrainEditorView_Gear;
        labelDifferentialRatio.Text = Resources.AdvancedPowertrainEditorView_DifferentialRatio;
        labelTransferRatio.Text = Resources.AdvancedPowertrainEditorView_TransferRatio;

        labelEngineType.Text = Resources.AdvancedPowertrainEditorView_EngineType;
        label21.Text = Resources.AdvancedPowertrainEditorView_Year;
        label25.Text = Resources.AdvancedPowertrainEditorView_PowerSteeringPulley;
        label26.Text = Resources.AdvancedPowertrainEditorView_ACCompressorPulley;
        label35.Text = Resources.AdvancedPowertrainEditorView_TransmissionType;

        label45.Text = Resources.AdvancedPowertrainEditorView_ModelCode;
        _labelGearBoxCode.Text = Resources.AdvancedPowertrainEditorView_GearBox;
        labelCrankshaftPulley.Text = Resources.AdvancedPowertrainEditorView_CrankshaftPulley;
        label24.Text = Resources.AdvancedPowertrainEditorView_AlternatorPulley;
        label23.Text = Resources.AdvancedPowertrainEditorView_WaterPumpPulley;
        label16.Text = Resources.AdvancedPowertrainEditorView_Cylinders;

        // Button
        newVehicleButton.Text = Resources.AdvancedPowertrainEditorView_NewVehicle;
        helpButton.Text = Resources.AdvancedPowertrainEditorView_Help;
    }

    /// <summary>
    /// Removes the tach handlers added in GetWizardStages, then disposes any steps still held and
    /// the components container. Steps already released by DisposeWizardStages are null and are
    /// skipped.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_tach is not null)
            {
                _tach.TachInputChanged -= OnTachInputChanged;
                _tach.GearChanged -= OnTachGearChanged;
            }
            _tireStage?.Dispose();
            _vehicleInfoStage?.Dispose();
            _gearingStage?.Dispose();
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout. The gearbox, pulley and make/model group boxes, plus several ratio
    /// fields, start disabled until SetViewModel or SetTransmissionEnabled enables them. Each
    /// selection combo is a DropDownList fed by a child BindingSource whose DataSource is the root
    /// view model source. The tire boxes report problems through the shared errorProvider.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        helpButton = new Button();
        newVehicleButton = new Button();
        errorProvider = new ErrorProvider(components);
        gearBoxGroupBox = new GroupBoxDoubleBuffered(components);
        tableLayoutPanelTransmission = new TableLayoutPanel();
        labelFrontTire = new Label();
        labelgearRatio = new Label();
        lblRoadSpeedWarning = new Label();
        textBoxTransmissionType = new TextBox();
        powertrainEditorViewModelBindingSource = new BindingSource(components);
        label35 = new Label();
        numericUpDownGears = new NumericUpDown();
        labelGears = new Label();
        labelGear = new Label();
        labelRatio = new Label();
        labelGear5 = new Label();
        labelGear8 = new Label();
        label30 = new Label();
        numericUpDownTransaxelGearRatio8 = new NumericUpDown();
        labelFinalDriveAxle = new Label();
        labelGear3 = new Label();
        labelGear2 = new Label();
        labelGear1 = new Label();
        label33 = new Label();
        numericUpDownTransaxelGearRatio1 = new NumericUpDown();
        numericUpDownTransaxelGearRatio7 = new NumericUpDown();
        numericUpDownTransaxelGearRatio2 = new NumericUpDown();
        label32 = new Label();
        numericUpDownTransaxelGearRatio3 = new NumericUpDown();
        numericUpDownTransaxelGearRatio6 = new NumericUpDown();
        numericUpDownTransaxelGearRatio4 = new NumericUpDown();
        numericUpDownTransaxelGearRatio5 = new NumericUpDown();
        numericUpDownRearDifRatio = new NumericUpDown();
        numericUpDownTransferRatio = new NumericUpDown();
        label2 = new Label();
        numericUpDownFinalDriveAxle5_6 = new NumericUpDown();
        numericUpDownFinalDriveAxle1_4 = new NumericUpDown();
        labelDifferentialRatio = new Label();
        labelTransferRatio = new Label();
        label47 = new Label();
        _rearTyreSelectionTextBox = new TyreSelectionTextBox();
        _frontTyreSelectionTextBox = new TyreSelectionTextBox();
        labelRearTire = new Label();
        groupBoxCarPullyDiameters = new GroupBoxDoubleBuffered(components);
        numericUpDownACCompressorPulley = new NumericUpDown();
        label26 = new Label();
        numericUpDownPowerSteeringPulley = new NumericUpDown();
        label25 = new Label();
        numericUpDownAlternatorPulley = new NumericUpDown();
        label24 = new Label();
        numericUpDownWaterPumpPulley = new NumericUpDown();
        label23 = new Label();
        numericUpDownCrankshaftPulley = new NumericUpDown();
        labelCrankshaftPulley = new Label();
        groupBoxCarMakeModel = new GroupBoxDoubleBuffered(components);
        comboBoxGearboxCode = new ComboBox();
        gearboxCodesBindingSource = new BindingSource(components);
        _labelGearBoxCode = new Label();
        textBoxEngineConfiguration = new TextBox();
        labelEngineConfiguration = new Label();
        label45 = new Label();
        comboBoxModelCode = new ComboBox();
        modelCodesBindingSource = new BindingSource(components);
        comboBoxEngineCode = new ComboBox();
        engineCodesBindingSource = new BindingSource(components);
        labelEngineType = new Label();
        label16 = new Label();
        numericUpDownNumberOfCyclinders = new NumericUpDown();
        textBoxPowertrain = new TextBox();
        labelPowertrain = new Label();
        label21 = new Label();
        numericUpDownYear = new NumericUpDown();
        label15 = new Label();
        powertrainMakeComboBox = new ComboBox();
        makesBindingSource = new BindingSource(components);
        label20 = new Label();
        comboBoxCarModel = new ComboBox();
        modelsBindingSource = new BindingSource(components);
        ((ISupportInitialize)errorProvider).BeginInit();
        gearBoxGroupBox.SuspendLayout();
        tableLayoutPanelTransmission.SuspendLayout();
        ((ISupportInitialize)powertrainEditorViewModelBindingSource).BeginInit();
        ((ISupportInitialize)numericUpDownGears).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio8).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio1).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio7).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio2).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio3).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio6).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio4).BeginInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio5).BeginInit();
        ((ISupportInitialize)numericUpDownRearDifRatio).BeginInit();
        ((ISupportInitialize)numericUpDownTransferRatio).BeginInit();
        ((ISupportInitialize)numericUpDownFinalDriveAxle5_6).BeginInit();
        ((ISupportInitialize)numericUpDownFinalDriveAxle1_4).BeginInit();
        groupBoxCarPullyDiameters.SuspendLayout();
        ((ISupportInitialize)numericUpDownACCompressorPulley).BeginInit();
        ((ISupportInitialize)numericUpDownPowerSteeringPulley).BeginInit();
        ((ISupportInitialize)numericUpDownAlternatorPulley).BeginInit();
        ((ISupportInitialize)numericUpDownWaterPumpPulley).BeginInit();
        ((ISupportInitialize)numericUpDownCrankshaftPulley).BeginInit();
        groupBoxCarMakeModel.SuspendLayout();
        ((ISupportInitialize)gearboxCodesBindingSource).BeginInit();
        ((ISupportInitialize)modelCodesBindingSource).BeginInit();
        ((ISupportInitialize)engineCodesBindingSource).BeginInit();
        ((ISupportInitialize)numericUpDownNumberOfCyclinders).BeginInit();
        ((ISupportInitialize)numericUpDownYear).BeginInit();
        ((ISupportInitialize)makesBindingSource).BeginInit();
        ((ISupportInitialize)modelsBindingSource).BeginInit();
        SuspendLayout();
        // 
        // helpButton
        // 
        helpButton.ImeMode = ImeMode.NoControl;
        helpButton.Location = new Point(ConstantProvider.ith(149), ConstantProvider.ith(152));
        helpButton.Margin = new Padding(4, 4, 4, 4);
        helpButton.Name = StringLookup.itb(24307);
        helpButton.Size = new Size(ConstantProvider.ith(17), ConstantProvider.ith(153));
        helpButton.TabIndex = ConstantProvider.ith(47);
        helpButton.Text = StringLookup.itb(24300);
        helpButton.UseVisualStyleBackColor = true;
        helpButton.Click += OnHelpClicked;
        // 
        // newVehicleButton
        // 
        newVehicleButton.ImeMode = ImeMode.NoControl;
        newVehicleButton.Location = new Point(ConstantProvider.ith(117), ConstantProvider.ith(152));
        newVehicleButton.Margin = new Padding(4, 4, 4, 4);
        newVehicleButton.Name = StringLookup.itb(24145);
        newVehicleButton.Size = new Size(ConstantProvider.ith(17), ConstantProvider.ith(153));
        newVehicleButton.TabIndex = ConstantProvider.ith(45);
        newVehicleButton.Text = StringLookup.itb(24068);
        newVehicleButton.UseVisualStyleBackColor = true;
        newVehicleButton.Click += OnAddNewCarCommitted;
        // 
        // errorProvider
        // 
        errorProvider.ContainerControl = this;
        // 
        // gearBoxGroupBox
        // 
        gearBoxGroupBox.AutoSize = true;
        gearBoxGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        gearBoxGroupBox.Controls.Add(tableLayoutPanelTransmission);
        gearBoxGroupBox.Enabled = false;
        gearBoxGroupBox.Location = new Point(ConstantProvider.ith(154), 7);
        gearBoxGroupBox.Margin = new Padding(4, 4, 4, 4);
        gearBoxGroupBox.Name = StringLookup.itb(23024);
        gearBoxGroupBox.Padding = new Padding(4, 4, 4, 4);
        gearBoxGroupBox.Size = new Size(ConstantProvider.ith(155), ConstantProvider.ith(156));
        gearBoxGroupBox.TabIndex = ConstantProvider.ith(157);
        gearBoxGroupBox.TabStop = false;
        gearBoxGroupBox.Text = StringLookup.itb(23016);
        // 
        // tableLayoutPanelTransmission
        // 
        tableLayoutPanelTransmission.AutoSize = true;
        tableLayoutPanelTransmission.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelTransmission.ColumnCount = 2;
        tableLayoutPanelTransmission.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelTransmission.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelTransmission.Controls.Add(labelFrontTire, 0, ConstantProvider.ith(158));
        tableLayoutPanelTransmission.Controls.Add(labelgearRatio, 0, ConstantProvider.ith(92));
        tableLayoutPanelTransmission.Controls.Add(lblRoadSpeedWarning, 1, 1);
        tableLayoutPanelTransmission.Controls.Add(textBoxTransmissionType, 1, 0);
        tableLayoutPanelTransmission.Controls.Add(label35, 0, 0);
        tableLayoutPanelTransmission.Controls.Add(numericUpDownGears, 1, 3);
        tableLayoutPanelTransmission.Controls.Add(labelGears, 0, 3);
        tableLayoutPanelTransmission.Controls.Add(labelGear, 0, 4);
        tableLayoutPanelTransmission.Controls.Add(labelRatio, 1, 4);
        tableLayoutPanelTransmission.Controls.Add(labelGear5, 0, ConstantProvider.ith(47));
        tableLayoutPanelTransmission.Controls.Add(labelGear8, 0, ConstantProvider.ith(131));
        tableLayoutPanelTransmission.Controls.Add(label30, 0, ConstantProvider.ith(61));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio8, 1, ConstantProvider.ith(131));
        tableLayoutPanelTransmission.Controls.Add(labelFinalDriveAxle, 0, ConstantProvider.ith(157));
        tableLayoutPanelTransmission.Controls.Add(labelGear3, 0, 8);
        tableLayoutPanelTransmission.Controls.Add(labelGear2, 0, 7);
        tableLayoutPanelTransmission.Controls.Add(labelGear1, 0, 6);
        tableLayoutPanelTransmission.Controls.Add(label33, 0, ConstantProvider.ith(159));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio1, 1, 6);
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio7, 1, ConstantProvider.ith(159));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio2, 1, 7);
        tableLayoutPanelTransmission.Controls.Add(label32, 0, ConstantProvider.ith(45));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio3, 1, 8);
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio6, 1, ConstantProvider.ith(45));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio4, 1, ConstantProvider.ith(61));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransaxelGearRatio5, 1, ConstantProvider.ith(47));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownRearDifRatio, 1, ConstantProvider.ith(46));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownTransferRatio, 1, ConstantProvider.ith(22));
        tableLayoutPanelTransmission.Controls.Add(label2, 0, ConstantProvider.ith(27));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownFinalDriveAxle5_6, 1, ConstantProvider.ith(41));
        tableLayoutPanelTransmission.Controls.Add(numericUpDownFinalDriveAxle1_4, 1, ConstantProvider.ith(92));
        tableLayoutPanelTransmission.Controls.Add(labelDifferentialRatio, 0, ConstantProvider.ith(46));
        tableLayoutPanelTransmission.Controls.Add(labelTransferRatio, 0, ConstantProvider.ith(22));
        tableLayoutPanelTransmission.Controls.Add(label47, 0, ConstantProvider.ith(41));
        tableLayoutPanelTransmission.Controls.Add(_rearTyreSelectionTextBox, 1, ConstantProvider.ith(32));
        tableLayoutPanelTransmission.Controls.Add(_frontTyreSelectionTextBox, 1, ConstantProvider.ith(158));
        tableLayoutPanelTransmission.Controls.Add(labelRearTire, 0, ConstantProvider.ith(32));
        tableLayoutPanelTransmission.Location = new Point(ConstantProvider.ith(27), ConstantProvider.ith(27));
        tableLayoutPanelTransmission.Margin = new Padding(4, 4, 4, 4);
        tableLayoutPanelTransmission.Name = StringLookup.itb(21807);
        tableLayoutPanelTransmission.RowCount = ConstantProvider.ith(160);
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.RowStyles.Add(new RowStyle());
        tableLayoutPanelTransmission.Size = new Size(ConstantProvider.ith(143), ConstantProvider.ith(161));
        tableLayoutPanelTransmission.TabIndex = ConstantProvider.ith(85);
        // 
        // labelFrontTire
        // 
        labelFrontTire.Anchor = AnchorStyles.Left;
        labelFrontTire.AutoSize = true;
        labelFrontTire.ImeMode = ImeMode.NoControl;
        labelFrontTire.Location = new Point(4, ConstantProvider.ith(162));
        labelFrontTire.Margin = new Padding(4, 0, 4, 0);
        labelFrontTire.Name = StringLookup.itb(22561);
        labelFrontTire.Size = new Size(ConstantProvider.ith(42), ConstantProvider.ith(41));
        labelFrontTire.TabIndex = ConstantProvider.ith(35);
        labelFrontTire.Text = StringLookup.itb(22535);
        // 
        // labelgearRatio
        // 
        labelgearRatio.Anchor = AnchorStyles.Left;
        labelgearRatio.AutoSize = true;
        labelgearRatio.ImeMode = ImeMode.NoControl;
        labelgearRatio.Location = new Point(4, ConstantProvider.ith(163));
        labelgearRatio.Margin = new Padding(4, 0, 4, 0);
        labelgearRatio.Name = StringLookup.itb(23527);
        labelgearRatio.Size = new Size(ConstantProvider.ith(164), ConstantProvider.ith(41));
        labelgearRatio.TabIndex = ConstantProvider.ith(108);
        labelgearRatio.Text = StringLookup.itb(23490);
        // 
        // lblRoadSpeedWarning
        // 
        lblRoadSpeedWarning.AutoSize = true;
        tableLayoutPanelTransmission.SetColumnSpan(lblRoadSpeedWarning, 2);
        lblRoadSpeedWarning.Font = new Font(StringLookup.itb(23451), ConstantProvider.itj(4), FontStyle.Bold);
        lblRoadSpeedWarning.ImeMode = ImeMode.NoControl;
        lblRoadSpeedWarning.Location = new Point(4, ConstantProvider.ith(165));
        lblRoadSpeedWarning.Margin = new Padding(4, 4, 4, 4);
        lblRoadSpeedWarning.Name = StringLookup.itb(23297);
        lblRoadSpeedWarning.Size = new Size(ConstantProvider.ith(166), ConstantProvider.ith(167));
        lblRoadSpeedWarning.TabIndex = ConstantProvider.ith(141);
        lblRoadSpeedWarning.Text = StringLookup.itb(23249);
        lblRoadSpeedWarning.Visible = false;
        // 
        // textBoxTransmissionType
        // 
        textBoxTransmissionType.DataBindings.Add(new Binding(StringLookup.itb(21914), powertrainEditorViewModelBindingSource, StringLookup.itb(21919), true));
        textBoxTransmissionType.Location = new Point(ConstantProvider.ith(83), 4);
        textBoxTransmissionType.Margin = new Padding(4, 4, 4, 4);
        textBoxTransmissionType.Name = StringLookup.itb(21851);
        textBoxTransmissionType.ReadOnly = true;
        textBoxTransmissionType.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        textBoxTransmissionType.TabIndex = ConstantProvider.ith(169);
        // 
        // powertrainEditorViewModelBindingSource
        // 
        powertrainEditorViewModelBindingSource.DataSource = typeof(AdvancedPowertrainEditorViewModel);
        // 
        // label35
        // 
        label35.Anchor = AnchorStyles.Left;
        label35.AutoSize = true;
        label35.ImeMode = ImeMode.NoControl;
        label35.Location = new Point(4, 7);
        label35.Margin = new Padding(4, 0, 4, 0);
        label35.Name = StringLookup.itb(11996);
        label35.Size = new Size(ConstantProvider.ith(170), ConstantProvider.ith(41));
        label35.TabIndex = ConstantProvider.ith(153);
        label35.Text = StringLookup.itb(11972);
        // 
        // numericUpDownGears
        // 
        numericUpDownGears.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(11977), true));
        numericUpDownGears.Enabled = false;
        numericUpDownGears.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(171));
        numericUpDownGears.Margin = new Padding(4, 4, 4, 4);
        numericUpDownGears.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
        numericUpDownGears.Name = StringLookup.itb(11959);
        numericUpDownGears.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownGears.TabIndex = ConstantProvider.ith(172);
        numericUpDownGears.Value = new decimal(new int[] { 5, 0, 0, 0 });
        // 
        // labelGears
        // 
        labelGears.Anchor = AnchorStyles.Left;
        labelGears.AutoSize = true;
        labelGears.ImeMode = ImeMode.NoControl;
        labelGears.Location = new Point(4, ConstantProvider.ith(173));
        labelGears.Margin = new Padding(4, 0, 4, 0);
        labelGears.Name = StringLookup.itb(11950);
        labelGears.Size = new Size(ConstantProvider.ith(174), ConstantProvider.ith(41));
        labelGears.TabIndex = ConstantProvider.ith(175);
        labelGears.Text = StringLookup.itb(11926);
        // 
        // labelGear
        // 
        labelGear.AutoSize = true;
        labelGear.ImeMode = ImeMode.NoControl;
        labelGear.Location = new Point(4, ConstantProvider.ith(176));
        labelGear.Margin = new Padding(4, 4, 4, 4);
        labelGear.Name = StringLookup.itb(11928);
        labelGear.Size = new Size(ConstantProvider.ith(122), ConstantProvider.ith(41));
        labelGear.TabIndex = ConstantProvider.ith(170);
        labelGear.Text = StringLookup.itb(11904);
        // 
        // labelRatio
        // 
        labelRatio.AutoSize = true;
        labelRatio.ImeMode = ImeMode.NoControl;
        labelRatio.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(176));
        labelRatio.Margin = new Padding(4, 4, 4, 4);
        labelRatio.Name = StringLookup.itb(16585);
        labelRatio.Size = new Size(ConstantProvider.ith(170), ConstantProvider.ith(41));
        labelRatio.TabIndex = 7;
        labelRatio.Text = StringLookup.itb(16552);
        // 
        // labelGear5
        // 
        labelGear5.Anchor = AnchorStyles.Left;
        labelGear5.AutoSize = true;
        labelGear5.ImeMode = ImeMode.NoControl;
        labelGear5.Location = new Point(4, ConstantProvider.ith(177));
        labelGear5.Margin = new Padding(4, 0, 4, 0);
        labelGear5.Name = StringLookup.itb(16413);
        labelGear5.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        labelGear5.TabIndex = ConstantProvider.ith(158);
        labelGear5.Text = StringLookup.itb(17327);
        // 
        // labelGear8
        // 
        labelGear8.Anchor = AnchorStyles.Left;
        labelGear8.AutoSize = true;
        labelGear8.ImeMode = ImeMode.NoControl;
        labelGear8.Location = new Point(4, ConstantProvider.ith(178));
        labelGear8.Margin = new Padding(4, 0, 4, 0);
        labelGear8.Name = StringLookup.itb(17183);
        labelGear8.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        labelGear8.TabIndex = ConstantProvider.ith(24);
        labelGear8.Text = StringLookup.itb(17098);
        // 
        // label30
        // 
        label30.Anchor = AnchorStyles.Left;
        label30.AutoSize = true;
        label30.ImeMode = ImeMode.NoControl;
        label30.Location = new Point(4, ConstantProvider.ith(179));
        label30.Margin = new Padding(4, 0, 4, 0);
        label30.Name = StringLookup.itb(17084);
        label30.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        label30.TabIndex = ConstantProvider.ith(46);
        label30.Text = StringLookup.itb(23986);
        // 
        // numericUpDownTransaxelGearRatio8
        // 
        numericUpDownTransaxelGearRatio8.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(23969), true));
        numericUpDownTransaxelGearRatio8.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio8.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio8.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(145));
        numericUpDownTransaxelGearRatio8.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio8.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio8.Name = StringLookup.itb(23676);
        numericUpDownTransaxelGearRatio8.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio8.TabIndex = ConstantProvider.ith(91);
        // 
        // labelFinalDriveAxle
        // 
        labelFinalDriveAxle.AutoSize = true;
        labelFinalDriveAxle.ImeMode = ImeMode.NoControl;
        labelFinalDriveAxle.Location = new Point(4, ConstantProvider.ith(181));
        labelFinalDriveAxle.Margin = new Padding(4, 4, 4, 4);
        labelFinalDriveAxle.Name = StringLookup.itb(23645);
        labelFinalDriveAxle.Size = new Size(ConstantProvider.ith(17), ConstantProvider.ith(41));
        labelFinalDriveAxle.TabIndex = 8;
        labelFinalDriveAxle.Text = StringLookup.itb(23621);
        // 
        // labelGear3
        // 
        labelGear3.Anchor = AnchorStyles.Left;
        labelGear3.AutoSize = true;
        labelGear3.ImeMode = ImeMode.NoControl;
        labelGear3.Location = new Point(4, ConstantProvider.ith(182));
        labelGear3.Margin = new Padding(4, 0, 4, 0);
        labelGear3.Name = StringLookup.itb(23610);
        labelGear3.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        labelGear3.TabIndex = ConstantProvider.ith(22);
        labelGear3.Text = StringLookup.itb(23584);
        // 
        // labelGear2
        // 
        labelGear2.Anchor = AnchorStyles.Left;
        labelGear2.AutoSize = true;
        labelGear2.ImeMode = ImeMode.NoControl;
        labelGear2.Location = new Point(4, ConstantProvider.ith(183));
        labelGear2.Margin = new Padding(4, 0, 4, 0);
        labelGear2.Name = StringLookup.itb(23590);
        labelGear2.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        labelGear2.TabIndex = ConstantProvider.ith(92);
        labelGear2.Text = StringLookup.itb(23598);
        // 
        // labelGear1
        // 
        labelGear1.Anchor = AnchorStyles.Left;
        labelGear1.AutoSize = true;
        labelGear1.ImeMode = ImeMode.NoControl;
        labelGear1.Location = new Point(4, ConstantProvider.ith(184));
        labelGear1.Margin = new Padding(4, 0, 4, 0);
        labelGear1.Name = StringLookup.itb(23596);
        labelGear1.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        labelGear1.TabIndex = ConstantProvider.ith(131);
        labelGear1.Text = StringLookup.itb(21654);
        // 
        // label33
        // 
        label33.Anchor = AnchorStyles.Left;
        label33.AutoSize = true;
        label33.ImeMode = ImeMode.NoControl;
        label33.Location = new Point(4, ConstantProvider.ith(185));
        label33.Margin = new Padding(4, 0, 4, 0);
        label33.Name = StringLookup.itb(21607);
        label33.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        label33.TabIndex = ConstantProvider.ith(11);
        label33.Text = StringLookup.itb(21597);
        // 
        // numericUpDownTransaxelGearRatio1
        // 
        numericUpDownTransaxelGearRatio1.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(21560), true));
        numericUpDownTransaxelGearRatio1.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio1.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio1.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(186));
        numericUpDownTransaxelGearRatio1.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio1.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio1.Name = StringLookup.itb(21506);
        numericUpDownTransaxelGearRatio1.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio1.TabIndex = 4;
        // 
        // numericUpDownTransaxelGearRatio7
        // 
        numericUpDownTransaxelGearRatio7.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(21656), true));
        numericUpDownTransaxelGearRatio7.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio7.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio7.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(187));
        numericUpDownTransaxelGearRatio7.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio7.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio7.Name = StringLookup.itb(21709);
        numericUpDownTransaxelGearRatio7.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio7.TabIndex = ConstantProvider.ith(85);
        // 
        // numericUpDownTransaxelGearRatio2
        // 
        numericUpDownTransaxelGearRatio2.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(21640), true));
        numericUpDownTransaxelGearRatio2.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio2.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio2.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(188));
        numericUpDownTransaxelGearRatio2.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio2.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio2.Name = StringLookup.itb(11888);
        numericUpDownTransaxelGearRatio2.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio2.TabIndex = ConstantProvider.ith(157);
        // 
        // label32
        // 
        label32.Anchor = AnchorStyles.Left;
        label32.AutoSize = true;
        label32.ImeMode = ImeMode.NoControl;
        label32.Location = new Point(4, ConstantProvider.ith(189));
        label32.Margin = new Padding(4, 0, 4, 0);
        label32.Name = StringLookup.itb(11852);
        label32.Size = new Size(ConstantProvider.ith(157), ConstantProvider.ith(41));
        label32.TabIndex = ConstantProvider.ith(160);
        label32.Text = StringLookup.itb(11812);
        // 
        // numericUpDownTransaxelGearRatio3
        // 
        numericUpDownTransaxelGearRatio3.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(10748), true));
        numericUpDownTransaxelGearRatio3.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio3.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio3.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(190));
        numericUpDownTransaxelGearRatio3.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio3.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio3.Name = StringLookup.itb(10716);
        numericUpDownTransaxelGearRatio3.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio3.TabIndex = ConstantProvider.ith(41);
        // 
        // numericUpDownTransaxelGearRatio6
        // 
        numericUpDownTransaxelGearRatio6.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(10665), true));
        numericUpDownTransaxelGearRatio6.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio6.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio6.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(191));
        numericUpDownTransaxelGearRatio6.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio6.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio6.Name = StringLookup.itb(10635);
        numericUpDownTransaxelGearRatio6.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio6.TabIndex = ConstantProvider.ith(32);
        // 
        // numericUpDownTransaxelGearRatio4
        // 
        numericUpDownTransaxelGearRatio4.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(10571), true));
        numericUpDownTransaxelGearRatio4.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio4.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio4.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(192));
        numericUpDownTransaxelGearRatio4.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio4.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio4.Name = StringLookup.itb(11374);
        numericUpDownTransaxelGearRatio4.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio4.TabIndex = ConstantProvider.ith(193);
        // 
        // numericUpDownTransaxelGearRatio5
        // 
        numericUpDownTransaxelGearRatio5.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(11343), true));
        numericUpDownTransaxelGearRatio5.DecimalPlaces = 3;
        numericUpDownTransaxelGearRatio5.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownTransaxelGearRatio5.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(194));
        numericUpDownTransaxelGearRatio5.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransaxelGearRatio5.Maximum = new decimal(new int[] { ConstantProvider.ith(27), 0, 0, 0 });
        numericUpDownTransaxelGearRatio5.Name = StringLookup.itb(11322);
        numericUpDownTransaxelGearRatio5.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransaxelGearRatio5.TabIndex = ConstantProvider.ith(27);
        // 
        // numericUpDownRearDifRatio
        // 
        numericUpDownRearDifRatio.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(11291), true));
        numericUpDownRearDifRatio.DecimalPlaces = 3;
        numericUpDownRearDifRatio.Enabled = false;
        numericUpDownRearDifRatio.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(195));
        numericUpDownRearDifRatio.Margin = new Padding(4, 4, 4, 4);
        numericUpDownRearDifRatio.Name = StringLookup.itb(11273);
        numericUpDownRearDifRatio.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownRearDifRatio.TabIndex = ConstantProvider.ith(108);
        // 
        // numericUpDownTransferRatio
        // 
        numericUpDownTransferRatio.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(12263), true));
        numericUpDownTransferRatio.DecimalPlaces = 3;
        numericUpDownTransferRatio.Enabled = false;
        numericUpDownTransferRatio.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(196));
        numericUpDownTransferRatio.Margin = new Padding(4, 4, 4, 4);
        numericUpDownTransferRatio.Name = StringLookup.itb(12241);
        numericUpDownTransferRatio.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownTransferRatio.TabIndex = ConstantProvider.ith(197);
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.ImeMode = ImeMode.NoControl;
        label2.Location = new Point(4, ConstantProvider.ith(198));
        label2.Margin = new Padding(4, 4, 4, 4);
        label2.Name = StringLookup.itb(12236);
        label2.Size = new Size(ConstantProvider.ith(105), ConstantProvider.ith(41));
        label2.TabIndex = ConstantProvider.ith(164);
        label2.Text = StringLookup.itb(12215);
        // 
        // numericUpDownFinalDriveAxle5_6
        // 
        numericUpDownFinalDriveAxle5_6.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(16788), true));
        numericUpDownFinalDriveAxle5_6.DecimalPlaces = 3;
        numericUpDownFinalDriveAxle5_6.Enabled = false;
        numericUpDownFinalDriveAxle5_6.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownFinalDriveAxle5_6.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(199));
        numericUpDownFinalDriveAxle5_6.Margin = new Padding(4, 4, 4, 4);
        numericUpDownFinalDriveAxle5_6.Name = StringLookup.itb(16776);
        numericUpDownFinalDriveAxle5_6.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownFinalDriveAxle5_6.TabIndex = ConstantProvider.ith(200);
        // 
        // numericUpDownFinalDriveAxle1_4
        // 
        numericUpDownFinalDriveAxle1_4.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(16747), true));
        numericUpDownFinalDriveAxle1_4.DecimalPlaces = 3;
        numericUpDownFinalDriveAxle1_4.Enabled = false;
        numericUpDownFinalDriveAxle1_4.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownFinalDriveAxle1_4.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(201));
        numericUpDownFinalDriveAxle1_4.Margin = new Padding(4, 4, 4, 4);
        numericUpDownFinalDriveAxle1_4.Name = StringLookup.itb(16735);
        numericUpDownFinalDriveAxle1_4.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        numericUpDownFinalDriveAxle1_4.TabIndex = 0;
        // 
        // labelDifferentialRatio
        // 
        labelDifferentialRatio.Anchor = AnchorStyles.Left;
        labelDifferentialRatio.AutoSize = true;
        labelDifferentialRatio.ImeMode = ImeMode.NoControl;
        labelDifferentialRatio.Location = new Point(4, ConstantProvider.ith(202));
        labelDifferentialRatio.Margin = new Padding(4, 0, 4, 0);
        labelDifferentialRatio.Name = StringLookup.itb(16679);
        labelDifferentialRatio.Size = new Size(ConstantProvider.ith(203), ConstantProvider.ith(41));
        labelDifferentialRatio.TabIndex = ConstantProvider.ith(204);
        labelDifferentialRatio.Text = StringLookup.itb(16687);
        // 
        // labelTransferRatio
        // 
        labelTransferRatio.Anchor = AnchorStyles.Left;
        labelTransferRatio.AutoSize = true;
        labelTransferRatio.ImeMode = ImeMode.NoControl;
        labelTransferRatio.Location = new Point(4, ConstantProvider.ith(205));
        labelTransferRatio.Margin = new Padding(4, 0, 4, 0);
        labelTransferRatio.Name = StringLookup.itb(16624);
        labelTransferRatio.Size = new Size(ConstantProvider.ith(206), ConstantProvider.ith(41));
        labelTransferRatio.TabIndex = ConstantProvider.ith(74);
        labelTransferRatio.Text = StringLookup.itb(16620);
        // 
        // label47
        // 
        label47.Anchor = AnchorStyles.Left;
        label47.AutoSize = true;
        label47.ImeMode = ImeMode.NoControl;
        label47.Location = new Point(4, ConstantProvider.ith(207));
        label47.Margin = new Padding(4, 0, 4, 0);
        label47.Name = StringLookup.itb(10541);
        label47.Size = new Size(ConstantProvider.ith(164), ConstantProvider.ith(41));
        label47.TabIndex = ConstantProvider.ith(208);
        label47.Text = StringLookup.itb(10425);
        // 
        // _rearTyreSelectionTextBox
        // 
        _rearTyreSelectionTextBox.DataBindings.Add(new Binding(StringLookup.itb(10393), powertrainEditorViewModelBindingSource, StringLookup.itb(10370), true));
        _rearTyreSelectionTextBox.ErrorProvider = errorProvider;
        _rearTyreSelectionTextBox.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(209));
        _rearTyreSelectionTextBox.Margin = new Padding(4, 4, 4, 4);
        _rearTyreSelectionTextBox.Name = StringLookup.itb(10338);
        _rearTyreSelectionTextBox.Size = new Size(ConstantProvider.ith(210), ConstantProvider.ith(32));
        _rearTyreSelectionTextBox.TabIndex = ConstantProvider.ith(35);
        _rearTyreSelectionTextBox.Text = StringLookup.itb(10299);
        _rearTyreSelectionTextBox.Tyre = null;
        // 
        // _frontTyreSelectionTextBox
        // 
        _frontTyreSelectionTextBox.DataBindings.Add(new Binding(StringLookup.itb(10393), powertrainEditorViewModelBindingSource, StringLookup.itb(11215), true));
        _frontTyreSelectionTextBox.ErrorProvider = errorProvider;
        _frontTyreSelectionTextBox.Location = new Point(ConstantProvider.ith(83), ConstantProvider.ith(211));
        _frontTyreSelectionTextBox.Margin = new Padding(4, 4, 4, 4);
        _frontTyreSelectionTextBox.Name = StringLookup.itb(11193);
        _frontTyreSelectionTextBox.Size = new Size(ConstantProvider.ith(210), ConstantProvider.ith(32));
        _frontTyreSelectionTextBox.TabIndex = ConstantProvider.ith(31);
        _frontTyreSelectionTextBox.Text = StringLookup.itb(10299);
        _frontTyreSelectionTextBox.Tyre = null;
        // 
        // labelRearTire
        // 
        labelRearTire.Anchor = AnchorStyles.Left;
        labelRearTire.AutoSize = true;
        labelRearTire.ImeMode = ImeMode.NoControl;
        labelRearTire.Location = new Point(4, ConstantProvider.ith(212));
        labelRearTire.Margin = new Padding(4, 0, 4, 0);
        labelRearTire.Name = StringLookup.itb(11146);
        labelRearTire.Size = new Size(ConstantProvider.ith(42), ConstantProvider.ith(41));
        labelRearTire.TabIndex = ConstantProvider.ith(213);
        labelRearTire.Text = StringLookup.itb(11111);
        // 
        // groupBoxCarPullyDiameters
        // 
        groupBoxCarPullyDiameters.Controls.Add(numericUpDownACCompressorPulley);
        groupBoxCarPullyDiameters.Controls.Add(label26);
        groupBoxCarPullyDiameters.Controls.Add(numericUpDownPowerSteeringPulley);
        groupBoxCarPullyDiameters.Controls.Add(label25);
        groupBoxCarPullyDiameters.Controls.Add(numericUpDownAlternatorPulley);
        groupBoxCarPullyDiameters.Controls.Add(label24);
        groupBoxCarPullyDiameters.Controls.Add(numericUpDownWaterPumpPulley);
        groupBoxCarPullyDiameters.Controls.Add(label23);
        groupBoxCarPullyDiameters.Controls.Add(numericUpDownCrankshaftPulley);
        groupBoxCarPullyDiameters.Controls.Add(labelCrankshaftPulley);
        groupBoxCarPullyDiameters.Enabled = false;
        groupBoxCarPullyDiameters.Location = new Point(6, ConstantProvider.ith(214));
        groupBoxCarPullyDiameters.Margin = new Padding(4, 4, 4, 4);
        groupBoxCarPullyDiameters.Name = StringLookup.itb(22955);
        groupBoxCarPullyDiameters.Padding = new Padding(4, 4, 4, 4);
        groupBoxCarPullyDiameters.Size = new Size(ConstantProvider.ith(215), ConstantProvider.ith(216));
        groupBoxCarPullyDiameters.TabIndex = ConstantProvider.ith(41);
        groupBoxCarPullyDiameters.TabStop = false;
        groupBoxCarPullyDiameters.Text = StringLookup.itb(22881);
        // 
        // numericUpDownACCompressorPulley
        // 
        numericUpDownACCompressorPulley.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(22839), true));
        numericUpDownACCompressorPulley.DecimalPlaces = 2;
        numericUpDownACCompressorPulley.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownACCompressorPulley.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(168));
        numericUpDownACCompressorPulley.Margin = new Padding(4, 4, 4, 4);
        numericUpDownACCompressorPulley.Maximum = new decimal(new int[] { ConstantProvider.ith(218), 0, 0, 0 });
        numericUpDownACCompressorPulley.Name = StringLookup.itb(22709);
        numericUpDownACCompressorPulley.Size = new Size(ConstantProvider.ith(219), ConstantProvider.ith(32));
        numericUpDownACCompressorPulley.TabIndex = ConstantProvider.ith(61);
        // 
        // label26
        // 
        label26.AutoSize = true;
        label26.ImeMode = ImeMode.NoControl;
        label26.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(220));
        label26.Margin = new Padding(4, 0, 4, 0);
        label26.Name = StringLookup.itb(22669);
        label26.Size = new Size(ConstantProvider.ith(173), ConstantProvider.ith(41));
        label26.TabIndex = 8;
        label26.Text = StringLookup.itb(22638);
        // 
        // numericUpDownPowerSteeringPulley
        // 
        numericUpDownPowerSteeringPulley.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(23572), true));
        numericUpDownPowerSteeringPulley.DecimalPlaces = 2;
        numericUpDownPowerSteeringPulley.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownPowerSteeringPulley.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(221));
        numericUpDownPowerSteeringPulley.Margin = new Padding(4, 4, 4, 4);
        numericUpDownPowerSteeringPulley.Maximum = new decimal(new int[] { ConstantProvider.ith(218), 0, 0, 0 });
        numericUpDownPowerSteeringPulley.Name = StringLookup.itb(23564);
        numericUpDownPowerSteeringPulley.Size = new Size(ConstantProvider.ith(219), ConstantProvider.ith(32));
        numericUpDownPowerSteeringPulley.TabIndex = 7;
        // 
        // label25
        // 
        label25.AutoSize = true;
        label25.ImeMode = ImeMode.NoControl;
        label25.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(150));
        label25.Margin = new Padding(4, 0, 4, 0);
        label25.Name = StringLookup.itb(24559);
        label25.Size = new Size(ConstantProvider.ith(222), ConstantProvider.ith(41));
        label25.TabIndex = 6;
        label25.Text = StringLookup.itb(24535);
        // 
        // numericUpDownAlternatorPulley
        // 
        numericUpDownAlternatorPulley.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(24521), true));
        numericUpDownAlternatorPulley.DecimalPlaces = 2;
        numericUpDownAlternatorPulley.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownAlternatorPulley.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(223));
        numericUpDownAlternatorPulley.Margin = new Padding(4, 4, 4, 4);
        numericUpDownAlternatorPulley.Maximum = new decimal(new int[] { ConstantProvider.ith(218), 0, 0, 0 });
        numericUpDownAlternatorPulley.Name = StringLookup.itb(24415);
        numericUpDownAlternatorPulley.Size = new Size(ConstantProvider.ith(219), ConstantProvider.ith(32));
        numericUpDownAlternatorPulley.TabIndex = 5;
        // 
        // label24
        // 
        label24.AutoSize = true;
        label24.ImeMode = ImeMode.NoControl;
        label24.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(224));
        label24.Margin = new Padding(4, 0, 4, 0);
        label24.Name = StringLookup.itb(24376);
        label24.Size = new Size(ConstantProvider.ith(167), ConstantProvider.ith(41));
        label24.TabIndex = 4;
        label24.Text = StringLookup.itb(24352);
        // 
        // numericUpDownWaterPumpPulley
        // 
        numericUpDownWaterPumpPulley.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(24323), true));
        numericUpDownWaterPumpPulley.DecimalPlaces = 2;
        numericUpDownWaterPumpPulley.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownWaterPumpPulley.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(225));
        numericUpDownWaterPumpPulley.Margin = new Padding(4, 4, 4, 4);
        numericUpDownWaterPumpPulley.Maximum = new decimal(new int[] { ConstantProvider.ith(218), 0, 0, 0 });
        numericUpDownWaterPumpPulley.Name = StringLookup.itb(11764);
        numericUpDownWaterPumpPulley.Size = new Size(ConstantProvider.ith(219), ConstantProvider.ith(32));
        numericUpDownWaterPumpPulley.TabIndex = 3;
        // 
        // label23
        // 
        label23.AutoSize = true;
        label23.ImeMode = ImeMode.NoControl;
        label23.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(226));
        label23.Margin = new Padding(4, 0, 4, 0);
        label23.Name = StringLookup.itb(11619);
        label23.Size = new Size(ConstantProvider.ith(227), ConstantProvider.ith(41));
        label23.TabIndex = 2;
        label23.Text = StringLookup.itb(11610);
        // 
        // numericUpDownCrankshaftPulley
        // 
        numericUpDownCrankshaftPulley.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(11580), true));
        numericUpDownCrankshaftPulley.DecimalPlaces = 2;
        numericUpDownCrankshaftPulley.Increment = new decimal(new int[] { 1, 0, 0, ConstantProvider.ith(180) });
        numericUpDownCrankshaftPulley.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(228));
        numericUpDownCrankshaftPulley.Margin = new Padding(4, 4, 4, 4);
        numericUpDownCrankshaftPulley.Maximum = new decimal(new int[] { ConstantProvider.ith(218), 0, 0, 0 });
        numericUpDownCrankshaftPulley.Name = StringLookup.itb(11526);
        numericUpDownCrankshaftPulley.Size = new Size(ConstantProvider.ith(219), ConstantProvider.ith(32));
        numericUpDownCrankshaftPulley.TabIndex = 1;
        // 
        // labelCrankshaftPulley
        // 
        labelCrankshaftPulley.AutoSize = true;
        labelCrankshaftPulley.ImeMode = ImeMode.NoControl;
        labelCrankshaftPulley.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(229));
        labelCrankshaftPulley.Margin = new Padding(4, 0, 4, 0);
        labelCrankshaftPulley.Name = StringLookup.itb(11436);
        labelCrankshaftPulley.Size = new Size(ConstantProvider.ith(230), ConstantProvider.ith(41));
        labelCrankshaftPulley.TabIndex = 0;
        labelCrankshaftPulley.Text = StringLookup.itb(11396);
        // 
        // groupBoxCarMakeModel
        // 
        groupBoxCarMakeModel.Controls.Add(comboBoxGearboxCode);
        groupBoxCarMakeModel.Controls.Add(_labelGearBoxCode);
        groupBoxCarMakeModel.Controls.Add(textBoxEngineConfiguration);
        groupBoxCarMakeModel.Controls.Add(labelEngineConfiguration);
        groupBoxCarMakeModel.Controls.Add(label45);
        groupBoxCarMakeModel.Controls.Add(comboBoxModelCode);
        groupBoxCarMakeModel.Controls.Add(comboBoxEngineCode);
        groupBoxCarMakeModel.Controls.Add(labelEngineType);
        groupBoxCarMakeModel.Controls.Add(label16);
        groupBoxCarMakeModel.Controls.Add(numericUpDownNumberOfCyclinders);
        groupBoxCarMakeModel.Controls.Add(textBoxPowertrain);
        groupBoxCarMakeModel.Controls.Add(labelPowertrain);
        groupBoxCarMakeModel.Controls.Add(label21);
        groupBoxCarMakeModel.Controls.Add(numericUpDownYear);
        groupBoxCarMakeModel.Controls.Add(label15);
        groupBoxCarMakeModel.Controls.Add(powertrainMakeComboBox);
        groupBoxCarMakeModel.Controls.Add(label20);
        groupBoxCarMakeModel.Controls.Add(comboBoxCarModel);
        groupBoxCarMakeModel.Enabled = false;
        groupBoxCarMakeModel.Location = new Point(6, 7);
        groupBoxCarMakeModel.Margin = new Padding(4, 4, 4, 4);
        groupBoxCarMakeModel.Name = StringLookup.itb(21340);
        groupBoxCarMakeModel.Padding = new Padding(4, 4, 4, 4);
        groupBoxCarMakeModel.Size = new Size(ConstantProvider.ith(215), ConstantProvider.ith(231));
        groupBoxCarMakeModel.TabIndex = ConstantProvider.ith(92);
        groupBoxCarMakeModel.TabStop = false;
        groupBoxCarMakeModel.Text = StringLookup.itb(21265);
        // 
        // comboBoxGearboxCode
        // 
        comboBoxGearboxCode.DataBindings.Add(new Binding(StringLookup.itb(23758), powertrainEditorViewModelBindingSource, StringLookup.itb(21208), true));
        comboBoxGearboxCode.DataSource = gearboxCodesBindingSource;
        comboBoxGearboxCode.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxGearboxCode.FormattingEnabled = true;
        comboBoxGearboxCode.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(232));
        comboBoxGearboxCode.Margin = new Padding(4, 4, 4, 4);
        comboBoxGearboxCode.Name = StringLookup.itb(21113);
        comboBoxGearboxCode.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(85));
        comboBoxGearboxCode.TabIndex = ConstantProvider.ith(160);
        comboBoxGearboxCode.SelectionChangeCommitted += OnGearboxCodeCommitted;
        // 
        // gearboxCodesBindingSource
        // 
        gearboxCodesBindingSource.DataMember = StringLookup.itb(21057);
        gearboxCodesBindingSource.DataSource = powertrainEditorViewModelBindingSource;
        // 
        // _labelGearBoxCode
        // 
        _labelGearBoxCode.AutoSize = true;
        _labelGearBoxCode.ImeMode = ImeMode.NoControl;
        _labelGearBoxCode.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(233));
        _labelGearBoxCode.Margin = new Padding(4, 0, 4, 0);
        _labelGearBoxCode.Name = StringLookup.itb(11117);
        _labelGearBoxCode.Size = new Size(ConstantProvider.ith(226), ConstantProvider.ith(41));
        _labelGearBoxCode.TabIndex = ConstantProvider.ith(32);
        _labelGearBoxCode.Text = StringLookup.itb(11075);
        // 
        // textBoxEngineConfiguration
        // 
        textBoxEngineConfiguration.DataBindings.Add(new Binding(StringLookup.itb(21914), powertrainEditorViewModelBindingSource, StringLookup.itb(11080), true));
        textBoxEngineConfiguration.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(234));
        textBoxEngineConfiguration.Margin = new Padding(4, 4, 4, 4);
        textBoxEngineConfiguration.Name = StringLookup.itb(11068);
        textBoxEngineConfiguration.ReadOnly = true;
        textBoxEngineConfiguration.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        textBoxEngineConfiguration.TabIndex = ConstantProvider.ith(158);
        // 
        // labelEngineConfiguration
        // 
        labelEngineConfiguration.AutoSize = true;
        labelEngineConfiguration.ImeMode = ImeMode.NoControl;
        labelEngineConfiguration.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(235));
        labelEngineConfiguration.Margin = new Padding(4, 0, 4, 0);
        labelEngineConfiguration.Name = StringLookup.itb(11032);
        labelEngineConfiguration.Size = new Size(ConstantProvider.ith(236), ConstantProvider.ith(41));
        labelEngineConfiguration.TabIndex = ConstantProvider.ith(27);
        labelEngineConfiguration.Text = StringLookup.itb(11011);
        // 
        // label45
        // 
        label45.AutoSize = true;
        label45.ImeMode = ImeMode.NoControl;
        label45.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(17));
        label45.Margin = new Padding(4, 0, 4, 0);
        label45.Name = StringLookup.itb(10996);
        label45.Size = new Size(ConstantProvider.ith(139), ConstantProvider.ith(41));
        label45.TabIndex = ConstantProvider.ith(193);
        label45.Text = StringLookup.itb(11004);
        // 
        // comboBoxModelCode
        // 
        comboBoxModelCode.DataBindings.Add(new Binding(StringLookup.itb(23758), powertrainEditorViewModelBindingSource, StringLookup.itb(10987), true));
        comboBoxModelCode.DataSource = modelCodesBindingSource;
        comboBoxModelCode.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxModelCode.FormattingEnabled = true;
        comboBoxModelCode.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(224));
        comboBoxModelCode.Margin = new Padding(4, 4, 4, 4);
        comboBoxModelCode.Name = StringLookup.itb(22459);
        comboBoxModelCode.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(85));
        comboBoxModelCode.TabIndex = ConstantProvider.ith(22);
        comboBoxModelCode.SelectionChangeCommitted += OnModelCodeChanged;
        // 
        // modelCodesBindingSource
        // 
        modelCodesBindingSource.DataMember = StringLookup.itb(22427);
        modelCodesBindingSource.DataSource = powertrainEditorViewModelBindingSource;
        // 
        // comboBoxEngineCode
        // 
        comboBoxEngineCode.DataBindings.Add(new Binding(StringLookup.itb(22339), powertrainEditorViewModelBindingSource, StringLookup.itb(22280), true));
        comboBoxEngineCode.DataSource = engineCodesBindingSource;
        comboBoxEngineCode.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxEngineCode.FormattingEnabled = true;
        comboBoxEngineCode.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(237));
        comboBoxEngineCode.Margin = new Padding(4, 4, 4, 4);
        comboBoxEngineCode.Name = StringLookup.itb(22213);
        comboBoxEngineCode.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(85));
        comboBoxEngineCode.TabIndex = ConstantProvider.ith(41);
        comboBoxEngineCode.SelectionChangeCommitted += OnEngineCodeCommitted;
        // 
        // engineCodesBindingSource
        // 
        engineCodesBindingSource.DataMember = StringLookup.itb(22133);
        engineCodesBindingSource.DataSource = powertrainEditorViewModelBindingSource;
        // 
        // labelEngineType
        // 
        labelEngineType.AutoSize = true;
        labelEngineType.ImeMode = ImeMode.NoControl;
        labelEngineType.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(118));
        labelEngineType.Margin = new Padding(4, 0, 4, 0);
        labelEngineType.Name = StringLookup.itb(22074);
        labelEngineType.Size = new Size(ConstantProvider.ith(238), ConstantProvider.ith(41));
        labelEngineType.TabIndex = ConstantProvider.ith(92);
        labelEngineType.Text = StringLookup.itb(22044);
        // 
        // label16
        // 
        label16.AutoSize = true;
        label16.ImeMode = ImeMode.NoControl;
        label16.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(239));
        label16.Margin = new Padding(4, 0, 4, 0);
        label16.Name = StringLookup.itb(20894);
        label16.Size = new Size(ConstantProvider.ith(226), ConstantProvider.ith(41));
        label16.TabIndex = 3;
        label16.Text = StringLookup.itb(20748);
        // 
        // numericUpDownNumberOfCyclinders
        // 
        numericUpDownNumberOfCyclinders.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(20717), true));
        numericUpDownNumberOfCyclinders.Enabled = false;
        numericUpDownNumberOfCyclinders.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(240));
        numericUpDownNumberOfCyclinders.Margin = new Padding(4, 4, 4, 4);
        numericUpDownNumberOfCyclinders.Maximum = new decimal(new int[] { ConstantProvider.ith(41), 0, 0, 0 });
        numericUpDownNumberOfCyclinders.Name = StringLookup.itb(12134);
        numericUpDownNumberOfCyclinders.Size = new Size(ConstantProvider.ith(219), ConstantProvider.ith(32));
        numericUpDownNumberOfCyclinders.TabIndex = 1;
        numericUpDownNumberOfCyclinders.Value = new decimal(new int[] { 4, 0, 0, 0 });
        // 
        // textBoxPowertrain
        // 
        textBoxPowertrain.DataBindings.Add(new Binding(StringLookup.itb(21914), powertrainEditorViewModelBindingSource, StringLookup.itb(12102), true));
        textBoxPowertrain.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(241));
        textBoxPowertrain.Margin = new Padding(4, 4, 4, 4);
        textBoxPowertrain.Name = StringLookup.itb(12088);
        textBoxPowertrain.ReadOnly = true;
        textBoxPowertrain.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(32));
        textBoxPowertrain.TabIndex = ConstantProvider.ith(157);
        // 
        // labelPowertrain
        // 
        labelPowertrain.AutoSize = true;
        labelPowertrain.ImeMode = ImeMode.NoControl;
        labelPowertrain.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(242));
        labelPowertrain.Margin = new Padding(4, 0, 4, 0);
        labelPowertrain.Name = StringLookup.itb(12051);
        labelPowertrain.Size = new Size(ConstantProvider.ith(243), ConstantProvider.ith(41));
        labelPowertrain.TabIndex = ConstantProvider.ith(131);
        labelPowertrain.Text = StringLookup.itb(12059);
        // 
        // label21
        // 
        label21.AutoSize = true;
        label21.ImeMode = ImeMode.NoControl;
        label21.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(244));
        label21.Margin = new Padding(4, 0, 4, 0);
        label21.Name = StringLookup.itb(12046);
        label21.Size = new Size(ConstantProvider.ith(126), ConstantProvider.ith(41));
        label21.TabIndex = ConstantProvider.ith(159);
        label21.Text = StringLookup.itb(12026);
        // 
        // numericUpDownYear
        // 
        numericUpDownYear.DataBindings.Add(new Binding(StringLookup.itb(16786), powertrainEditorViewModelBindingSource, StringLookup.itb(12026), true));
        numericUpDownYear.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(245));
        numericUpDownYear.Margin = new Padding(4, 4, 4, 4);
        numericUpDownYear.Maximum = new decimal(new int[] { ConstantProvider.ith(246), 0, 0, 0 });
        numericUpDownYear.Minimum = new decimal(new int[] { ConstantProvider.ith(247), 0, 0, 0 });
        numericUpDownYear.Name = StringLookup.itb(12031);
        numericUpDownYear.Size = new Size(ConstantProvider.ith(219), ConstantProvider.ith(32));
        numericUpDownYear.TabIndex = 6;
        numericUpDownYear.Value = new decimal(new int[] { ConstantProvider.ith(248), 0, 0, 0 });
        // 
        // label15
        // 
        label15.AutoSize = true;
        label15.ImeMode = ImeMode.NoControl;
        label15.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(133));
        label15.Margin = new Padding(4, 0, 4, 0);
        label15.Name = StringLookup.itb(23872);
        label15.Size = new Size(ConstantProvider.ith(74), ConstantProvider.ith(41));
        label15.TabIndex = 2;
        label15.Text = StringLookup.itb(23845);
        // 
        // powertrainMakeComboBox
        // 
        powertrainMakeComboBox.DataBindings.Add(new Binding(StringLookup.itb(23758), powertrainEditorViewModelBindingSource, StringLookup.itb(23739), true));
        powertrainMakeComboBox.DataSource = makesBindingSource;
        powertrainMakeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        powertrainMakeComboBox.FormattingEnabled = true;
        powertrainMakeComboBox.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(229));
        powertrainMakeComboBox.Margin = new Padding(4, 4, 4, 4);
        powertrainMakeComboBox.Name = StringLookup.itb(23716);
        powertrainMakeComboBox.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(85));
        powertrainMakeComboBox.TabIndex = 5;
        powertrainMakeComboBox.SelectionChangeCommitted += OnPowertrainMakeCommitted;
        // 
        // makesBindingSource
        // 
        makesBindingSource.DataMember = StringLookup.itb(23710);
        makesBindingSource.DataSource = powertrainEditorViewModelBindingSource;
        // 
        // label20
        // 
        label20.AutoSize = true;
        label20.ImeMode = ImeMode.NoControl;
        label20.Location = new Point(ConstantProvider.ith(159), ConstantProvider.ith(105));
        label20.Margin = new Padding(4, 0, 4, 0);
        label20.Name = StringLookup.itb(23680);
        label20.Size = new Size(ConstantProvider.ith(200), ConstantProvider.ith(41));
        label20.TabIndex = ConstantProvider.ith(47);
        label20.Text = StringLookup.itb(23688);
        // 
        // comboBoxCarModel
        // 
        comboBoxCarModel.DataBindings.Add(new Binding(StringLookup.itb(23758), powertrainEditorViewModelBindingSource, StringLookup.itb(23666), true));
        comboBoxCarModel.DataSource = modelsBindingSource;
        comboBoxCarModel.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxCarModel.FormattingEnabled = true;
        comboBoxCarModel.Location = new Point(ConstantProvider.ith(217), ConstantProvider.ith(226));
        comboBoxCarModel.Margin = new Padding(4, 4, 4, 4);
        comboBoxCarModel.Name = StringLookup.itb(12194);
        comboBoxCarModel.Size = new Size(ConstantProvider.ith(168), ConstantProvider.ith(85));
        comboBoxCarModel.TabIndex = 6;
        comboBoxCarModel.SelectionChangeCommitted += OnModelChanged;
        // 
        // modelsBindingSource
        // 
        modelsBindingSource.DataMember = StringLookup.itb(12179);
        modelsBindingSource.DataSource = powertrainEditorViewModelBindingSource;
        // 
        // AdvancedPowertrainEditorView
        // 
        AutoScaleDimensions = new SizeF(ConstantProvider.itj(11), ConstantProvider.itj(9));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(helpButton);
        Controls.Add(newVehicleButton);
        Controls.Add(gearBoxGroupBox);
        Controls.Add(groupBoxCarPullyDiameters);
        Controls.Add(groupBoxCarMakeModel);
        Margin = new Padding(4, 4, 4, 4);
        Name = StringLookup.itb(12186);
        Size = new Size(ConstantProvider.ith(249), ConstantProvider.ith(250));
        ((ISupportInitialize)errorProvider).EndInit();
        gearBoxGroupBox.ResumeLayout(false);
        gearBoxGroupBox.PerformLayout();
        tableLayoutPanelTransmission.ResumeLayout(false);
        tableLayoutPanelTransmission.PerformLayout();
        ((ISupportInitialize)powertrainEditorViewModelBindingSource).EndInit();
        ((ISupportInitialize)numericUpDownGears).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio8).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio1).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio7).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio2).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio3).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio6).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio4).EndInit();
        ((ISupportInitialize)numericUpDownTransaxelGearRatio5).EndInit();
        ((ISupportInitialize)numericUpDownRearDifRatio).EndInit();
        ((ISupportInitialize)numericUpDownTransferRatio).EndInit();
        ((ISupportInitialize)numericUpDownFinalDriveAxle5_6).EndInit();
        ((ISupportInitialize)numericUpDownFinalDriveAxle1_4).EndInit();
        groupBoxCarPullyDiameters.ResumeLayout(false);
        groupBoxCarPullyDiameters.PerformLayout();
        ((ISupportInitialize)numericUpDownACCompressorPulley).EndInit();
        ((ISupportInitialize)numericUpDownPowerSteeringPulley).EndInit();
        ((ISupportInitialize)numericUpDownAlternatorPulley).EndInit();
        ((ISupportInitialize)numericUpDownWaterPumpPulley).EndInit();
        ((ISupportInitialize)numericUpDownCrankshaftPulley).EndInit();
        groupBoxCarMakeModel.ResumeLayout(false);
        groupBoxCarMakeModel.PerformLayout();
        ((ISupportInitialize)gearboxCodesBindingSource).EndInit();
        ((ISupportInitialize)modelCodesBindingSource).EndInit();
        ((ISupportInitialize)engineCodesBindingSource).EndInit();
        ((ISupportInitialize)numericUpDownNumberOfCyclinders).EndInit();
        ((ISupportInitialize)numericUpDownYear).EndInit();
        ((ISupportInitialize)makesBindingSource).EndInit();
        ((ISupportInitialize)modelsBindingSource).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Removes the view model subscription when the control is disposed, which Dispose(bool) does
    /// not do itself.
    /// </summary>
    private void OnDisposed(object sender, EventArgs e)
    {
        if (GetViewModel() is null) return;
        GetViewModel().PropertyChanged -= OnViewModelPropertyChanged;
    }
}
