using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Win32;

using Velbebex.Common;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications;
using Velbebex.Automotive.VehicleCommunicationInterface;
using System.Globalization;



/// <summary>
/// A <see cref="IVehicleCommunicationInterfaceApi"/> instance for interfaces based on the
/// J2543/2542 specification.
/// </summary>
internal sealed class J2534InterfaceApi : IVehicleCommunicationInterfaceApi
{

    /// <summary>
    /// Constructor. Creates an instance of <see cref="J2534InterfaceApi"/>.
    /// </summary>
    /// <param name="unsupportedJ2534Apis">
    /// A collection of J2534 APIs which are known to be functionally unsupported.
    /// </param>
    public J2534InterfaceApi(IEnumerable<string> unsupportedJ2534Apis)
    {
        _unsupportedJ2534Apis = unsupportedJ2534Apis;
    }

    /// <summary>
    /// Gets a collection of <see cref="IVehicleCommunicationInterfaceDescriptor"/> objects,
    /// each one describing a tool instance within the interface API.
    /// </summary>
    /// <seealso cref="IVehicleCommunicationInterfaceApi.VciDescriptors"/>
    public IEnumerable<IVehicleCommunicationInterfaceDescriptor> VciDescriptors
    {
        get
        {
            Tracer.WriteInfo("IVehicleCommunicationInterfaceApi.VciDescriptors", "");
            // The registry is read once, on first access. Later reads return the cached collection
            // even if interfaces are installed or removed afterwards.
            if (_descriptors is null)
            {
                List<IVehicleCommunicationInterfaceDescriptor> newDescriptorList = new();
                RegistryKey localMachine = Registry.LocalMachine;
                if (localMachine is not null) 
                {
                    // search for interface DLLs which have a version of the API matching the process bitness
                    RegistryKey registry32 = localMachine.OpenSubKey(@"Software\PassThruSupport.04.04");
                    if (registry32 is not null)
                    {
                        // This node holds registrations matching the process bitness, so its
                        // devices are flagged as 32-bit only when the process itself is 32-bit.
                        EnumerateDevicesInRegistryNode(newDescriptorList, registry32, !Environment.Is64BitProcess);
                    }

                    // if running on a 64-bit process then also search for interface DLLs which have a 32-bit version of the API
                    if (Environment.Is64BitProcess)
                    {
                        // On a 64-bit process the redirected node holds the 32-bit registrations,
                        // so those devices are always flagged as 32-bit. Both hives feed one list,
                        // and duplicates across hives are kept.
                        RegistryKey registry64 = localMachine.OpenSubKey(@"Software\WOW6432Node\PassThruSupport.04.04");
                        if (registry64 is not null)
                        {
                            EnumerateDevicesInRegistryNode(newDescriptorList, registry64, true);
                        }
                    }
                }
                // Filtering happens before caching, so unsupported interfaces never reach callers
                // or the trace below.
                _descriptors = RemoveKnownUnsupportedDevices(newDescriptorList);
                foreach (IVehicleCommunicationInterfaceDescriptor vehicleCommunicationInterfaceDescriptor in _descriptors)
                {
                    Tracer.WriteInfo($"'{vehicleCommunicationInterfaceDescriptor}' was found", "");
                }
            }
            return _descriptors;
        }
    }

    /// <summary>
    /// Search in a registry node for devices of interest.
    /// </summary>
    /// <param name="descriptors">A collection of descriptors for devices found so far.</param>
    /// <param name="registryNode">the current registry node.</param>
    /// <param name="devicesAt32BitHive">
    /// <c>True</c> if the devices are thought to be at registry location of the 32-bit library,
    /// and <c>false</c> if the devices are thought to be at the 64bit registry location.
    /// </param>
    private static void EnumerateDevicesInRegistryNode(List<IVehicleCommunicationInterfaceDescriptor> descriptors, 
        RegistryKey registryNode, bool devicesAt32BitHive)
    {
        using RegistryKey vendorsNode = registryNode.OpenSubKey(@"VENDORS");
        if (vendorsNode is not null)
        {
            string[] vendorKeyNames = vendorsNode.GetSubKeyNames();
            // Each vendor subkey becomes one descriptor, in the order the registry returns the
            // names.
            for (int i = 0; i < vendorKeyNames.Length; ++i)
            {
                string vendorKeyName = vendorKeyNames[i];
                using RegistryKey vendorNode = vendorsNode.OpenSubKey(vendorKeyName);
                if (vendorNode is not null)
                {
                    // A missing registry value becomes an empty string, so a descriptor never
                    // receives a null field.
                    string deviceId = Convert.ToString(vendorNode.GetValue("DEVICE_ID"), CultureInfo.InvariantCulture);
                    if (deviceId is null)
                    {
                        deviceId = string.Empty;
                    }
                    string deviceName = Convert.ToString(vendorNode.GetValue("DEVICE_NAME"), CultureInfo.InvariantCulture);
                    if (deviceName is null)
                    {
                        deviceName = string.Empty;
                    }
                    string functionLibrary = Convert.ToString(vendorNode.GetValue("FUNCTION_LIBRARY"), CultureInfo.InvariantCulture);
                    if (functionLibrary is null)
                    {
                        functionLibrary = string.Empty;
                    }
                    string vendor = Convert.ToString(vendorNode.GetValue("VENDOR"), CultureInfo.InvariantCulture);
                    if (vendor is null)
                    {
                        vendor = string.Empty;
                    }
                    J2534InterfaceDescriptor descriptor = 
                        new J2534InterfaceDescriptor(
                            vendorKeyName, deviceId, deviceName, functionLibrary, vendor, devicesAt32BitHive);
                    descriptors.Add(descriptor);
                }
            }
        }
    }

    /// <summary>
    /// Remove a set of J2543 interface DLLs from a set of discovered DLLs.
    /// </summary>
    /// <param name="devices">The set of devices to remove unsupported devices from.</param>
    /// <returns>
    /// A copy of the discovered devices which does not contain any unsupported devices.
    /// </returns>
    private ReadOnlyCollection<IVehicleCommunicationInterfaceDescriptor> RemoveKnownUnsupportedDevices(
        IEnumerable<IVehicleCommunicationInterfaceDescriptor> devices)
    {
        // The input is enumerated twice: once to size the list and once to filter it.
        int capacity = devices.Count();
        List<IVehicleCommunicationInterfaceDescriptor> supportedDevices = new List<IVehicleCommunicationInterfaceDescriptor>(capacity);
        foreach (IVehicleCommunicationInterfaceDescriptor device in devices)
        {
            J2534InterfaceDescriptor descriptor = device as J2534InterfaceDescriptor;
            // Only J2534 descriptors are matched against the unsupported names, by Name. Any other
            // descriptor type is always kept.
            if ((descriptor is not null) && _unsupportedJ2534Apis.Contains(descriptor.Name))
                continue;

            supportedDevices.Add(device);
        }
        // Returned read-only because the result is cached and handed to every caller.
        return supportedDevices.AsReadOnly();
    }

    private IEnumerable<IVehicleCommunicationInterfaceDescriptor>? _descriptors;
    private IEnumerable<string> _unsupportedJ2534Apis;
}
