/*
 * Describes one device section of a vendor INI file and links it to the protocols that list it.
 * LoadDeviceFromIni finds the section whose trimmed name is DeviceID=n. It reads that section's
 * keys, using empty strings as defaults, and splits the DeviceString into a description and a
 * port. The link to protocols is not stored here. Instead, AssociatedProtocols scans the owning
 * VendorInformation's protocols on first read and caches those whose AssociatedDevices hold this
 * very instance, so protocols must be built from the same device objects before it is read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

public class DeviceInformation
{
    /// <summary>
    /// Null until AssociatedProtocols is first read; after that the array is reused and never
    /// rebuilt, even if the vendor's protocol list changes later.
    /// </summary>
    private ProtocolInformation[]? _associatedProtocols;


    internal DeviceInformation()
    {
    }


    public ProtocolInformation[] AssociatedProtocols
    {
        get
        {
            if (_associatedProtocols is null)
            {
                var protocols = new List<ProtocolInformation>(VendorInformation.Protocols.Count);
                foreach (var protocol in VendorInformation.Protocols)
                {
                    // Contains uses default equality, and no Equals override is shown here, so a
                    // match means the protocol holds this same object, not merely a device with an
                    // equal DeviceId.
                    if (protocol.AssociatedDevices.Contains(this))
                    {
                        protocols.Add(protocol);
                    }
                }
                _associatedProtocols = protocols.ToArray();
            }

            return _associatedProtocols;
        }
    }


    /// <summary>
    /// An ordinal, case-sensitive comparison against ProtocolString; reading this triggers the lazy
    /// build of AssociatedProtocols.
    /// </summary>
    public bool SupportsJ1939Protocol => AssociatedProtocols.Any(x => x.ProtocolString == "J1939");


    /// <summary>
    ///   A text description of the device.
    /// </summary>
    public required string DeviceDescription { get; init; }

    /// <summary>
    ///   Can be blank or appear in the device description port, in the form of {PortNumber}.
    /// </summary>
    /// <example>COM4</example>
    public required string DeviceDescriptionPort { get; init; }

    public required int? DeviceId { get; init; }

    public required bool DeviceIdMatchesIdInIniSection { get; init; }

    public required string DeviceName { get; init; }

    public required string DeviceParams { get; init; }
    public required int? MultiCanChannels { get; init; }
    public required int? MultiIesCanChannels { get; init; }
    public required int? MultiIso15765Channels { get; init; }
    public required int? MultiJ1939Channels { get; init; }
    public required int? MultiJ2284Channels { get; init; }

    public required VendorInformation VendorInformation { get; init; }

    public override string ToString() => DeviceDescription;


    internal static DeviceInformation? LoadDeviceFromIni(VendorInformation vendorInformation, Ini iniFile, int deviceId)
    {
        var section = iniFile.GetSections()
                             .FirstOrDefault(x => x.Trim() == $"DeviceID={deviceId}");
        if (section is null)
        {
            return null;
        }

        // The DeviceID key inside the section can differ from the id in the section name; the flag
        // set below records whether they agree, and it is false whenever the parsed value is null.
        int? localDeviceId = ValueParser.ParseNullableInt(iniFile.GetValue("DeviceID", section, string.Empty));
        var (descriptionShort, descriptionPort) =
            GetProtocolDescriptionAndPort(iniFile.GetValue("DeviceString", section, string.Empty));
        string deviceName = iniFile.GetValue("DeviceName", section, string.Empty);
        string deviceParams = iniFile.GetValue("DeviceParams", section, string.Empty);
        int? multiCan = ValueParser.ParseNullableInt(iniFile.GetValue("MultiCAN", section, string.Empty));
        int? multiJ1939 = ValueParser.ParseNullableInt(iniFile.GetValue("MultiJ1939", section, string.Empty));
        int? multiIso15765 = ValueParser.ParseNullableInt(iniFile.GetValue("MultiISO15765", section, string.Empty));
        int? multiJ2284 = ValueParser.ParseNullableInt(iniFile.GetValue("MultiJ2284", section, string.Empty));
        int? multiIesCan = ValueParser.ParseNullableInt(iniFile.GetValue("MultiIESCAN", section, string.Empty));
        return new DeviceInformation
        {
            VendorInformation = vendorInformation,
            DeviceId = localDeviceId,
            DeviceIdMatchesIdInIniSection = localDeviceId == deviceId,
            DeviceDescription = descriptionShort,
            DeviceDescriptionPort = descriptionPort,
            DeviceName = deviceName,
            DeviceParams = deviceParams,
            MultiCanChannels = multiCan,
            MultiJ1939Channels = multiJ1939,
            MultiIso15765Channels = multiIso15765,
            MultiJ2284Channels = multiJ2284,
            MultiIesCanChannels = multiIesCan
        };
    }


    private static (string validDescription, string port) GetProtocolDescriptionAndPort(string entry)
    {
        // Only the first '<' splits the entry: "USB Link < COM4" gives ("USB Link", "COM4"), while
        // an entry with no '<' becomes the whole trimmed description with an empty port.
        int portIndex = entry.IndexOf('<');
        if (portIndex < 0)
        {
            return (entry.Trim(), string.Empty);
        }

        var validDescription = entry[..portIndex].Trim();
        var port = entry[(portIndex + 1)..].Trim();
        return (validDescription, port);
    }
}
