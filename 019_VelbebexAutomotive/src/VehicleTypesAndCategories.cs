/*
 * Holds a vehicle type array and a category array together in a readonly struct; each getter
 * returns the very array passed to the constructor.
 */
using Velbebex.Automotive.VehicleTypeDefinitions.General;

internal readonly struct VehicleTypesAndCategories
{
    private readonly VehicleType[] vehicleTypes;
    private readonly VehicleCategory[] categories;

    public VehicleTypesAndCategories(VehicleType[] vehicleTypes, VehicleCategory[] categories)
    {
        this.vehicleTypes = vehicleTypes;
        this.categories = categories;
    }

    public VehicleType[] GetVehicleTypes() => vehicleTypes;

    public VehicleCategory[] GetCategories() => categories;
}
