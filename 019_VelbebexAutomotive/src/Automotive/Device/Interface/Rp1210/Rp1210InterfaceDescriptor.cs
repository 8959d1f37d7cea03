/*
 * Describes an RP1210 adapter from its vendor files and device information, taking the driver DLL
 * name from the vendor files and J1939 support from the device information. A J1939 device offers
 * the single protocol CAN_AUTO and any other device an empty list; ToString always labels the
 * device 32-bit.
 */
using System.Collections.ObjectModel;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.Rp1210.DriverLocation;
using Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

namespace Velbebex.Automotive.VehicleCommunicationInterface;

public class Rp1210InterfaceDescriptor : IVehicleCommunicationInterfaceDescriptor
{
    readonly string deviceDisplayText;
    readonly DeviceInformation deviceInfo;
    readonly VendorFiles vendorFileSet;
    /// <summary>
    /// Both lists are read-only and built per instance, so SelectableProtocols hands out a
    /// collection that callers cannot change.
    /// </summary>
    readonly ReadOnlyCollection<string> j1939ProtocolList = new List<string> { "CAN_AUTO" }.AsReadOnly();
    readonly ReadOnlyCollection<string> noProtocolList = new List<string>().AsReadOnly();

    internal Rp1210InterfaceDescriptor(VendorFiles vendorFiles, DeviceInformation deviceInformation)
    {
        deviceInfo = deviceInformation;
        // The port is shown only when DeviceDescriptionPort is non-empty: "Adapter" with port "2"
        // becomes "Adapter, port: 2 (RP1210)", and otherwise "Adapter (RP1210)".
        deviceDisplayText = !string.IsNullOrEmpty(deviceInformation.DeviceDescriptionPort)
            ? $"{deviceInformation.DeviceDescription}, port: {deviceInformation.DeviceDescriptionPort} (RP1210)"
            : $"{deviceInformation.DeviceDescription} (RP1210)";
        vendorFileSet = vendorFiles;
    }

    public string DisplayName => deviceDisplayText;

    public string DriverDllFilename => VendorFiles.DriverDllFilename;

    public bool SupportsJ1939 => DeviceInformation.SupportsJ1939Protocol;

    public IEnumerable<string> SelectableProtocols => SupportsJ1939 ? j1939ProtocolList : noProtocolList;

    public CustomVehicleInterfaceType CustomVehicleType => CustomVehicleInterfaceType.None;

    public DeviceInformation DeviceInformation => deviceInfo;

    public VendorFiles VendorFiles => vendorFileSet;

    public override string ToString()
    {
        string j1939 = SupportsJ1939 ? " J1939" : string.Empty;
        return $"[32-bit] {DisplayName}. DLL: '{DriverDllFilename}'.{j1939} Available protocols: {string.Join(", ", SelectableProtocols)}.";
    }
}
