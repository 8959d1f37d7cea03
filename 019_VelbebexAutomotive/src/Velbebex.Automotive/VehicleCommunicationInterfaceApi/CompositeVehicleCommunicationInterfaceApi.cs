/*
 * Merges the interface descriptors of several APIs into one fixed list. Each API is created and
 * queried in its constructor.
 */
using System.Collections.Generic;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;

sealed class CompositeVciApi : IVehicleCommunicationInterfaceApi
{
    private readonly IEnumerable<IVehicleCommunicationInterfaceDescriptor> _descriptors;

    public CompositeVciApi(IEnumerable<IVehicleCommunicationInterfaceApiDescriptor> supportedApis, IVciFunctionLibrary functionLibrary)
    {
        List<IVehicleCommunicationInterfaceDescriptor> descriptors = new List<IVehicleCommunicationInterfaceDescriptor>();
        foreach (IVehicleCommunicationInterfaceApiDescriptor api in supportedApis)
        {
            // Detection runs here, at construction time and in the given order; the merged list is
            // not refreshed afterwards.
            descriptors.AddRange(api.CreateApi(functionLibrary).VciDescriptors);
        }
        _descriptors = descriptors;
    }

    public IEnumerable<IVehicleCommunicationInterfaceDescriptor> VciDescriptors => _descriptors;
}
