/*
 * Describes one ISO 22900 module for selection. Its display name is cut from the vendor module
 * name, and its protocols are the short names of the resources that the module description file
 * lists as supported for it. Both Create methods build a VehicleConnection from the stored module
 * information, one by protocol name and the other by module id and response timeout.
 */
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;
using Ic = Velbebex.Automotive.VehicleCommunicationInterfaceApi.DpduApi;

sealed class ModuleVciDescriptor : IVehicleCommunicationInterfaceDescriptor
{
    static readonly string[] splitString = { "(SN:", ")" };
    readonly ModuleInformation _moduleInformation;

    public ModuleVciDescriptor(Iso22900Api api, ModuleInformation moduleInformation)
    {
        _moduleInformation = moduleInformation;
        string[] parts = _moduleInformation.VendorModuleName.Split(splitString, StringSplitOptions.None);
        // IndexOf gives -1 when no part equals "UNKOWN", so the name is parts[0]; for example "Box
        // (SN:42)" splits into "Box ", "42" and "", which gives "Box ".
        int index = parts.AsSpan().IndexOf("UNKOWN");
        DisplayName = parts[index + 1];

        ModuleDescriptionFile? moduleDescriptionFile = api.GetModuleDescriptionFile();

        SelectableProtocols = moduleDescriptionFile is null
            ? Array.Empty<string>()
            : moduleDescriptionFile.GetSupportedResources(moduleInformation)
                .Select(static a => a.ShortName);
    }

    public string DisplayName { get; }

    public IEnumerable<string> SelectableProtocols { get; }

    public CustomVehicleInterfaceType CustomVehicleType => CustomVehicleInterfaceType.ISO22900;

    public IVehicleCommunicationInterface CreateInterface(Ic library, string protocolName)
    {
        return new VehicleConnection(DisplayName, library, _moduleInformation, protocolName);
    }

    public IVehicleCommunicationInterface CreateInterfaceWithTimeout(Ic library, Guid module, TimeSpan responseTimeout)
    {
        return new VehicleConnection(DisplayName, library, _moduleInformation, module, responseTimeout);
    }
}
