using Velbebex.Automotive.VehicleTypeDefinitions.General;

/// <summary>
/// A wizard that keeps the vehicle type chosen in one of its steps.
/// </summary>
internal interface IVehicleTypeWizard
{
    VehicleType SelectedVehicleType { get; set; }
}
