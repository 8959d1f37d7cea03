/*
 * Copies the tachometer controller's state into this view model's selections. Each selection is
 * set only when the controller has a value, and the API and interface only when they differ.
 */
using System;

namespace NoiseVibrationHarshness.ViewModels.Tachometer
{
    public sealed partial class EcuDataConfigurationViewModel
    {
        /// <summary>Shows the choices the tachometer controller holds.</summary>
        private void UpdateSelectedValuesFromController()
        {
            var controller = TachController;
            IsVciDisconnected = controller.VciConnectedState == Tach.VciConnectedState.Disconnected;

            if (controller.ApiDescriptor is not null && !Equals(SelectedApi, controller.ApiDescriptor))
                SelectedApi = controller.ApiDescriptor;

            if (controller.VehicleCommunicationInterfaceDescriptor is not null
                && !Equals(SelectedVehicleCommunicationInterfaceDescriptor, controller.VehicleCommunicationInterfaceDescriptor))
                SelectedVehicleCommunicationInterfaceDescriptor = controller.VehicleCommunicationInterfaceDescriptor;

            // The protocol is taken only if the list offers it, so the selection stays among the
            // listed protocols.
            if (!string.IsNullOrEmpty(controller.Protocol) && Protocols.Contains(controller.Protocol))
                SelectedProtocol = controller.Protocol;

            if (controller.VehicleType is not null)
                SelectedVehicleType = controller.VehicleType;

            // Here and when the controller raises its change, a cleared vehicle id also clears the
            // selected vehicle; a set id is not copied.
            if (controller.PduVehicleId is null && SelectedPduVehicle is not null)
                SelectedPduVehicle = null;
        }

        private void tachController_VehiclePduIdChanged(object? sender, EventArgs e)
        {
            if (sender is Tach.ITachController tachController && tachController.PduVehicleId is null)
                SelectedPduVehicle = null;
        }
    }
}
