/*
 * Wraps an Iso22900Api built from a function library, module and cable description files and a
 * name, and turns its modules into ModuleVciDescriptor objects that share that one api instance.
 * VciDescriptors drops modules whose type id is listed as unsupported and modules the module
 * description file says have no supported resource. Dispose releases the api and clears the field,
 * after which GetDescriptionFile returns null.
 */
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;
using Ic = Velbebex.VehicleCommunications.Iso22900.Iso22900Api;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceApi;

public sealed class DpduApi : IVehicleCommunicationInterfaceApi
{
    IEnumerable<uint> unsupportedIso22900ModuleTypeIds;
    Ic? api;

    public DpduApi(IVciFunctionLibrary functionLibrary, Uri moduleDescriptionFile, Uri cableDescriptionFile, string name, IEnumerable<uint> unsupportedIso22900ModuleTypeIds)
    {
        this.unsupportedIso22900ModuleTypeIds = unsupportedIso22900ModuleTypeIds;
        api = new Ic(functionLibrary, moduleDescriptionFile, cableDescriptionFile, name);
    }

    public IEnumerable<IVehicleCommunicationInterfaceDescriptor> VciDescriptors
    {
        get
        {
            // The module list is fetched now, but the Where and Select chain below is deferred, so
            // filtering and descriptor creation rerun on each enumeration of the result.
            IEnumerable<ModuleInformation> modules = api!.GetModuleInformation();

            ModuleDescriptionFile? modulesDescriptionFile = api.GetModuleDescriptionFile();
            if (modulesDescriptionFile is not null)
            {
                return modules
                    .Where(IsAvailable)
                    .Where(modulesDescriptionFile.ModuleHasSupportedResource)
                    .Select(CreateModuleDescriptionFileVciDescriptor);
            }

            // Without a module description file, no module can be checked for supported resources,
            // so nothing is offered.
            IEnumerable<ModuleVciDescriptor> empty = Array.Empty<ModuleVciDescriptor>();
            return empty;
        }
    }

    public void Dispose()
    {
        api?.Dispose();
        // Clearing the field makes a second Dispose a no-op.
        api = null;
    }

    internal Module OpenModule(ModuleInformation moduleInformation)
    {
        return api!.GetModule(moduleInformation);
    }

    internal ModuleDescriptionFile? GetDescriptionFile()
    {
        if (api is null)
        {
            return null;
        }

        return api.GetModuleDescriptionFile();
    }

    bool IsAvailable(ModuleInformation module)
    {
        return !unsupportedIso22900ModuleTypeIds.Contains(module.ModuleTypeId);
    }

    ModuleVciDescriptor CreateModuleDescriptionFileVciDescriptor(ModuleInformation moduleInformation)
    {
        return new ModuleVciDescriptor(api!, moduleInformation);
    }
}
