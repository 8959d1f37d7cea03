/*
 * Hosts the wizard step where the user picks a vehicle, binding its combo boxes to a
 * VehicleInformationStageViewModel through _bindingSource and the child binding sources chained to
 * it. The constructor builds the controls, replaces their texts with localized resources, then
 * attaches the view model. Committed combo selections are written back to the view model. Showing
 * the step raises MoveToTab, and the add button runs the view model's command. Dispose disposes
 * the view model when it is IDisposable, so the step owns it.
 */
using System;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using TSWizards;

internal sealed partial class VehicleInformationStep : BaseStepNoHelp, IMoveToTabNotifier
{
    private VehicleInformationStageViewModel _viewModel;

    public VehicleInformationStep(VehicleInformationStageViewModel viewModel)
    {
        // Must run first: ApplyLocalizedTexts and the ViewModel setter use controls and binding
        // sources this call creates.
        InitializeComponent();
        ApplyLocalizedTexts();
        ViewModel = viewModel;
    }

    public event Action<NVHTab> MoveToTab;

    public VehicleInformationStageViewModel ViewModel
    {
        private get { return _viewModel; }
        // Every list binding source uses _bindingSource as its DataSource, so replacing it here
        // rebinds all controls at once.
        set
        {
            _viewModel = value;
            _bindingSource.DataSource = value;
        }
    }

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        // Does nothing when no handler is attached.
        MoveToTab?.Invoke(tab);
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        // Runs each time the step is shown, after the base class has handled the event.
        InvokeMoveToTabEvent(NVHTab.PowertrainEditor);
    }

    private void ApplyLocalizedTexts()
    {
        // Overwrites the literal texts set by InitializeComponent, so these resource values are
        // what the user sees.
        _yearLabel.Text = Resources.VehicleInformationStageView_Year;
        _promptLabel.Text = Resources.VehicleInformationStageView_SelectVehicleToPerformTestsOn;
        _modelCodeLabel.Text = Resources.VehicleInformationStageView_ModelCode;
        _engineConfigurationLabel.Text = Resources.VehicleInformationStageView_EngineConfiguration;
        _makeLabel.Text = Resources.VehicleInformationStageView_Make;
        _modelLabel.Text = Resources.VehicleInformationStageView_Model;
        _promptLabel2.Text = Resources.Wizards_PressNextToContinue;
        _newPowertrainButton.Text = Resources.VehicleInformationStageView_NewVehicle;
        _gearBoxCodeLabel.Text = Resources.VehicleInformationStageView_GearBox;
        _powertrainLabel.Text = Resources.VehicleInformationStageView_Powertrain;
        _engineTypeLabel.Text = Resources.VehicleInformationStageView_EngineType;
        _cylindersLabel.Text = Resources.VehicleInformationStageView_Cylinder;
    }

    /// <summary>
    /// SelectionChangeCommitted fires only on user changes, not on programmatic ones. The cast
    /// throws unless the item is a string or null.
    /// </summary>
    private void comboBoxMake_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ViewModel.SelectedMake = (string)comboBoxMake.SelectedItem;
    }

    private void comboBoxModel_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ViewModel.SelectedModel = (string)comboBoxCarModel.SelectedItem;
    }

    private void comboBoxEngineType_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ViewModel.SelectedModelCode = (string)comboBoxModelCode.SelectedItem;
    }

    private void comboBoxTransmissionCode_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ViewModel.SelectedEngineCode = (string)comboBoxEngineCode.SelectedItem;
    }

    private void comboBoxTransmissionType_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ViewModel.SelectedTransmissionCode = (string)comboBoxPowertrainCode.SelectedItem;
    }

    private void newPowertrainButton_Click(object sender, EventArgs e)
    {
        using (var dialog = new AddNewVehicleDialog(ViewModel.PowertrainDatabase, ViewModel.VibrationSettings.TireCorrectionFactorLookup))
        {
            // Cancel or close returns without touching the view model.
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;

            // When the command rejects the new powertrain, an error box is shown and Execute is
            // skipped.
            if (!ViewModel.NewPowertrainCommand.CanExecute(dialog.Powertrain))
            {
                MessageBox.Show(
                    Resources.DatabaseUserControl_NewVehicleCreated_The_car_details_already_exist,
                    Resources.DatabaseUserControl_NewVehicleCreated_Error_Adding_Car,
                    MessageBoxButtons.OK);
                return;
            }

            ViewModel.NewPowertrainCommand.Execute(dialog.Powertrain);
        }
    }
}
