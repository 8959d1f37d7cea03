/*
 * Code-behind for the tachometer's ECU data tab. It binds a supplied view model and keeps the
 * vehicle type definitions for later use. It also handles two clicks. One opens an OBD controller
 * popup over the view model's communication handler; if the capture list changed while the
 * analyser holds captured data, it asks the user before clearing that data. The other opens a
 * vehicle selection wizard chosen by the selected interface's custom type (J2534 or ISO22900) and
 * stores the chosen vehicle on the view model.
 */
namespace NoiseVibrationHarshness.Views.Tachometer
{
    using System.Windows;
    using System.Windows.Controls;
    using Gui.NVHDatabase;
    using NoiseVibrationHarshness.Gui.Wizards;
    using Velbebex.Automotive.OBD;
    using Velbebex.Automotive.VehicleTypeDefinitions.General;
    using Velbebex.Common;
    using Velbebex.VehicleCommunications;
    using ViewModels.Tachometer;
    /// <summary>
    /// Interaction logic for EcuDataConfigurationView.xaml
    /// </summary>
    public partial class EcuDataConfigurationView : UserControl, IHeaderProvider
    {
        /// <summary>
        /// Captured once in the constructor; the J2534 branch of Protocol_Click is skipped while
        /// this is null.
        /// </summary>
        private readonly Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes? AvailableVehicleTypes;

        /// <summary>
        /// Creates a new instance of the <see cref="EcuDataConfigurationView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="vehicleTypes">Available vehicle type definitions.</param>
        public EcuDataConfigurationView(EcuDataConfigurationViewModel viewModel, VehicleTypeDefinitions vehicleTypes)
        {
            InitializeComponent();
            // Gives the view model this control's dispatcher before it becomes the data context.
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
            AvailableVehicleTypes = vehicleTypes.VehicleTypesDefinitions;
        }

        /// <summary>
        /// Gets the header to be shown for this tab.
        /// </summary>
        public string Header { get; } = Properties.Resources.TachometerView_ElectronicControlUnitConfiguration;

        private void ConnectPopup_Click(object sender, RoutedEventArgs e)
        {
            // May be null; only the clear-data check depends on it, so the popup still opens
            // without an analyser.
            VibrationAnalyser? vibrationAnalyser = VibrationAnalyser.GetInstance();
            // When the handler is null or of another type, no popup is shown.
            if (((EcuDataConfigurationViewModel)DataContext).TachController.VciCommunicationHandler is not VciCommunicationHandler vciCommunicationHandlerInitialized)
            {
                return;
            }

            // The using block disposes the popup after its dialog closes.
            using (ObdiiControllerPopUp obdiiControllerPopUp = new ObdiiControllerPopUp(vciCommunicationHandlerInitialized))
            {
                // The warning only appears when all four conditions hold; a cancelled dialog or an
                // unchanged capture list leaves captured data alone.
                if (obdiiControllerPopUp.ShowDialog() == System.Windows.Forms.DialogResult.OK && obdiiControllerPopUp.CapturingListChanged && vibrationAnalyser != null && vibrationAnalyser.HasCapturedData)
                {
                    if (VibrationAnalyser.WarnUserThatChangingASettingWillClearData())
                    {
                        vibrationAnalyser.ClearingDataRequired(this, System.EventArgs.Empty);
                    }
                    else
                    {
                        // If the user declines to clear data, the popup's changes are cancelled
                        // even though the dialog returned OK.
                        obdiiControllerPopUp.Cancel();
                    }
                }
            }
        }

        private void Protocol_Click(object sender, RoutedEventArgs e)
        {
            // Vehicle selection is not handled here while the view runs inside a wizard.
            if (this.DataContext is not EcuDataConfigurationViewModel viewModel || viewModel.RunningInWizard)
            {
                return;
            }

            // If the descriptor is J2534 but no definitions were loaded, neither branch matches
            // and the click does nothing.
            if (AvailableVehicleTypes != null
                && viewModel.SelectedVehicleCommunicationInterfaceDescriptor?.CustomVehicleType == Velbebex.VehicleCommunications.CustomVehicleInterfaceType.J2534)
            {
                VehicleTypeDefinitions.InvalidateVehicleTypeDefinitions();
                using var selectVehicleTypeWizard = new VehicleTypeWizard(this.AvailableVehicleTypes, viewModel.SelectedVehicleCommunicationInterfaceDescriptor);
                // This wizard reports through Windows Forms DialogResult, while the ISO22900
                // wizard returns a WPF nullable bool.
                if (selectVehicleTypeWizard.ShowDialog() == System.Windows.Forms.DialogResult.OK && selectVehicleTypeWizard.SelectedVehicleType != null)
                {
                    Tracer.WriteInfo(nameof(NoiseVibrationHarshness), "", true, false, "\t", Properties.Resources.msgTraceUnknownUserActions, 1342);
                    viewModel.SelectedVehicleType = selectVehicleTypeWizard.SelectedVehicleType;
                }
                else
                {
                    // With no vehicle type chosen, the Protocol control is set back to checked.
                    this.Protocol.IsChecked = true;
                }
            }
            else if (viewModel.SelectedVehicleCommunicationInterfaceDescriptor?.CustomVehicleType == Velbebex.VehicleCommunications.CustomVehicleInterfaceType.ISO22900)
            {
                var selectVehicleWizard = new PduVehicleSelectionWizard();
                bool? result = selectVehicleWizard.ShowDialog();
                if (result == true && selectVehicleWizard.SelectedVehicle != null)
                {
                    Tracer.WriteInfo(nameof(NoiseVibrationHarshness), "", true, false, "\t", Properties.Resources.msgTraceUnknownUserActions, 1342);
                    // Copies only the Id and Name of the selected vehicle into the view model's
                    // own Vehicle type.
                    viewModel.SelectedPduVehicle = new EcuDataConfigurationViewModel.Vehicle(selectVehicleWizard.SelectedVehicle.Id, selectVehicleWizard.SelectedVehicle.Name);
                }
                else
                {
                    this.Protocol.IsChecked = true;
                }
            }
        }
    }
}
