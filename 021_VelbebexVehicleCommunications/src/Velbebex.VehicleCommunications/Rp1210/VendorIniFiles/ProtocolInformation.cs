/*
 * Builds a protocol entry from the INI section named ProtocolID=n and ties it to device objects
 * that are already loaded. The device list passed to LoadFromIniFile must be the same instances
 * the vendor keeps, because DeviceInformation.AssociatedProtocols finds its protocols by checking
 * these collections for the device object itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

public class ProtocolInformation
{
    public required IReadOnlyCollection<DeviceInformation> AssociatedDevices { get; init; }

    public required IReadOnlyCollection<string> AvailableSpeeds { get; init; }

    public required string ProtocolDescription
    {
        get;
        init;
    }

    public required int ProtocolId { get; init; }

    public required string ProtocolParams { get; init; }

    public required string ProtocolString { get; init; }

    public required VendorInformation VendorInformation
    {
        get;
        init;
    }


    public static ProtocolInformation? LoadFromIniFile(VendorInformation vendorInformation, Ini iniFile,
                                                       int protocolId,
                                                       IReadOnlyCollection<DeviceInformation> deviceInformation)
    {
        var section = iniFile.GetSections()
                             .FirstOrDefault(x => x.Trim() == $"ProtocolID={protocolId}");
        if (section is null)
        {
            return null;
        }

        // These ids are resolved against deviceInformation below; the ProtocolId set next comes
        // from the parameter, not from any key in the section.
        var associatedDeviceIds = ValueParser.ParseIntList(iniFile.GetValue("AssociatedDevices", section, string.Empty));
        return new ProtocolInformation
        {
            VendorInformation = vendorInformation,
            ProtocolId = protocolId,
            ProtocolDescription = iniFile.GetValue("ProtocolDescription", section, string.Empty),
            AvailableSpeeds = ValueParser.SplitToReadOnly(iniFile.GetValue("AvailableSpeeds", section, string.Empty))
                                         .Select(x => x.Trim())
                                         .ToArray()
                                         .AsReadOnly(),
            ProtocolString = iniFile.GetValue("ProtocolString", section, string.Empty),
            ProtocolParams = iniFile.GetValue("ProtocolParams", section, string.Empty),
            AssociatedDevices = GetPortInformation(associatedDeviceIds, deviceInformation)
        };
    }


    public override string ToString() => ProtocolDescription;


    private static ReadOnlyCollection<DeviceInformation> GetPortInformation(IEnumerable<int> associatedDeviceIds,
                                                                            IReadOnlyCollection<DeviceInformation>
                                                                                availableDevices)
    {
        // Count() enumerates the ids once to size the list, and the loop then enumerates them a
        // second time.
        var informationList = new List<DeviceInformation>(associatedDeviceIds.Count());
        foreach (int deviceId in associatedDeviceIds)
        {
            // The first device with an equal DeviceId wins, and a device whose DeviceId is null
            // never matches. Ids without a matching device are dropped, and an id listed twice
            // adds the same device twice.
            var info = availableDevices.FirstOrDefault(x => x.DeviceId == deviceId);

            if (info is not null)
            {
                informationList.Add(info);
            }
        }

        return informationList.AsReadOnly();
    }
}
