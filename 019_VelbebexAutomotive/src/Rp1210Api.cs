/*
 * Lists the RP1210 devices that the vendor files describe and that this code can use. The list is
 * built on the first read of VciDescriptors and then cached. Later reads return that same list,
 * and do not scan the vendor files again.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.Properties;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.Common;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.Rp1210.DriverLocation;
using Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

sealed class Rp1210VciApi : IVehicleCommunicationInterfaceApi
{
    private readonly VendorFiles[] _vendorFiles;
    /// <summary>
    /// Null until VciDescriptors is first read; an empty result is cached as an empty list, so it
    /// is not rebuilt.
    /// </summary>
    private IEnumerable<IVehicleCommunicationInterfaceDescriptor>? _vciDescriptors;

    public Rp1210VciApi(VendorFiles[] vendorFiles)
    {
        _vendorFiles = vendorFiles;
    }

    public IEnumerable<IVehicleCommunicationInterfaceDescriptor> VciDescriptors
    {
        get
        {
            if (_vciDescriptors is null)
            {
                var interfaceSelectors = new List<Rp1210InterfaceDescriptor>();

                foreach (var vendorFiles in _vendorFiles)
                {
                    // A device is kept only if it has a DeviceId, that id matches its ini section,
                    // and it supports J1939.
                    var compatibleDevices = vendorFiles.VendorInformation
                        .Devices
                        .Where(d => d.DeviceId != null && d.DeviceIdMatchesIdInIniSection && d.SupportsJ1939Protocol);

                    IEnumerable<Rp1210InterfaceDescriptor> devices = compatibleDevices.Select
                        (
                            d => new Rp1210InterfaceDescriptor(vendorFiles, d)
                        );

                    interfaceSelectors.AddRange(devices);
                }

                // The descriptors were gathered into a concrete list, so later enumerations reuse
                // them instead of re-running the filter and making new descriptor objects.
                _vciDescriptors = interfaceSelectors;

                // Each detected device is traced only once, on the read that builds the cache.
                foreach (var interfaceSelector in _vciDescriptors)
                {
                    Tracer.WriteInfo($"Detected device: {interfaceSelector}");
                }
            }

            return _vciDescriptors;
        }
    }
}
