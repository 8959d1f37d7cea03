using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

/// <summary>
/// Provides access to the information found in a vendor INI file as described in section 6.7.1.
/// </summary>
public class VendorInformation
{
    /// <summary>
    /// All fields are readonly and filled once by the constructor from the VendorInformation
    /// section; nothing is re-read afterwards.
    /// </summary>
    private readonly IReadOnlyCollection<int> iso15765FormatsSupported;
    private readonly string address1;
    private readonly string address2;
    private readonly bool? autoDetectCapable;
    private readonly bool canAutoBaud;
    private readonly IReadOnlyCollection<int> canFormatsSupported;
    private readonly string city;
    private readonly string country;
    private readonly string debugFile;
    private readonly int? debugFileSize;
    private readonly Rp1210DebugLevel? debugLevel;
    private readonly Rp1210DebugMode? debugMode;
    private readonly IReadOnlyCollection<DeviceInformation> devices;
    private readonly string errorString;
    private readonly string fax;
    private readonly IReadOnlyCollection<int> j1708FormatsSupported;
    private readonly int j1939Addresses;
    private readonly IReadOnlyCollection<int> j1939FormatsSupported;
    private readonly string messageString;
    private readonly string name;
    private readonly int? numberOfRtsCtsSessions;
    private readonly string postal;
    private readonly IReadOnlyCollection<ProtocolInformation> protocols;
    private readonly string rp1210;
    private readonly string state;
    private readonly string telephone;
    private readonly string timestampWeight;
    private readonly string vendorUrl;
    private readonly string version;

    /// <summary>
    /// Every key is read from the VendorInformation section with an empty-string fallback. A
    /// missing text key therefore surfaces as an empty string, and a missing list as an empty
    /// collection.
    /// </summary>
    internal VendorInformation(string iniPath)
    {
        var ini = new Ini(iniPath);

        {
            // An absent key gives an empty list. Entries that are not integers are skipped, so
            // "1,x,3" yields 1 and 3.
            var s = ini.GetValue("ISO15765FormatsSupported", "VendorInformation", string.Empty);
            this.iso15765FormatsSupported = ValueParser.ParseIntList(s).ToList().AsReadOnly();
        }
        this.address1 = ini.GetValue("Address1", "VendorInformation", string.Empty);
        this.address2 = ini.GetValue("Address2", "VendorInformation", string.Empty);
        {
            // A missing key stays null, meaning unknown. Any present text other than "True"
            // (case-insensitive) becomes false.
            var s = ini.GetValue("DoesRp1210DllHaveAutomaticDetectionOfAttachedEquipment", "VendorInformation", string.Empty);
            this.autoDetectCapable = ValueParser.ParseBooleanText(s);
        }
        {
            var s = ini.GetValue("CANAutoBaud", "VendorInformation", string.Empty);
            // Present text other than "False" counts as true, so "Yes" or "0" read as true, while
            // a missing key collapses from null to false.
            this.canAutoBaud = ValueParser.ParseAlternateBooleanText(s).GetValueOrDefault();
        }
        {
            var s = ini.GetValue("CanFormatsSupported", "VendorInformation", string.Empty);
            this.canFormatsSupported = ValueParser.ParseIntList(s);
        }
        this.city = ini.GetValue("VendorCity", "VendorInformation", string.Empty);
        this.country = ini.GetValue("VendorCountry", "VendorInformation", string.Empty);
        this.debugFile = ini.GetValue("DebugFile", "VendorInformation", string.Empty);
        {
            // Missing or non-numeric text leaves the size null.
            var s = ini.GetValue("DebugFileSize", "VendorInformation", string.Empty);
            this.debugFileSize = ValueParser.ParseNullableInt(s);
        }
        {
            // Numbers outside -1 to 4 are treated like a missing key and give null, which
            // DebugLevel documents as debugging disabled.
            var s = ini.GetValue("DebugLevel", "VendorInformation", string.Empty);
            this.debugLevel = ValueParser.ParseDebugLevel(s);
        }
        {
            // Only 0 and 1 are kept; anything else gives null.
            var s = ini.GetValue("DebugMode", "VendorInformation", string.Empty);
            this.debugMode = ValueParser.ParseDebugMode(s);
        }
        {
            // Devices must be loaded before protocols, because LoadProtocols receives
            // this.devices. Moving this block after the ProtocolList block would pass null.
            var s = ini.GetValue("DeviceList", "VendorInformation", string.Empty);
            var l = ValueParser.ParseIntList(s);
            // LoadDevices receives this instance while it is still being built, so fields assigned
            // further down, such as name, version and protocols, still hold their defaults.
            this.devices = this.LoadDevices(ini, l);
        }
        this.errorString = ini.GetValue("ErrorString", "VendorInformation", string.Empty);
        this.fax = ini.GetValue("VendorFaxNumber", "VendorInformation", string.Empty);
        {
            var s = ini.GetValue("J1708FormatsSupported", "VendorInformation", string.Empty);
            this.j1708FormatsSupported = ValueParser.ParseIntList(s);
        }
        {
            // Both a missing and a non-numeric value fall back to 1.
            var s = ini.GetValue("NumberOfJ1939Addresses", "VendorInformation", string.Empty);
            this.j1939Addresses = ValueParser.ParseNullableInt(s) ?? 1;
        }
        {
            var s = ini.GetValue("J1939FormatsSupported", "VendorInformation", string.Empty);
            this.j1939FormatsSupported = ValueParser.ParseIntList(s);
        }
        this.messageString = ini.GetValue("MessageString", "VendorInformation", string.Empty);
        this.name = ini.GetValue("VendorName", "VendorInformation", string.Empty);
        {
            var s = ini.GetValue("NumberOfRTSCTSessions", "VendorInformation", string.Empty);
            this.numberOfRtsCtsSessions = ValueParser.ParseNullableInt(s);
        }
        this.postal = ini.GetValue("VendorPostalCode", "VendorInformation", string.Empty);
        {
            // Must stay after the DeviceList block so the loaded devices are available.
            var s = ini.GetValue("ProtocolList", "VendorInformation", string.Empty);
            var l = ValueParser.ParseIntList(s);
            // Like LoadDevices, this receives a partially built instance. rp1210, state, telephone
            // and the other fields assigned after this call are not set yet.
            this.protocols = this.LoadProtocols(ini, l, this.devices);
        }
        this.rp1210 = ini.GetValue("RP1210", "VendorInformation", string.Empty);
        this.state = ini.GetValue("VendorState", "VendorInformation", string.Empty);
        this.telephone = ini.GetValue("VendorTelephoneNumber", "VendorInformation", string.Empty);
        this.timestampWeight = ini.GetValue("TimestampWeight", "VendorInformation", string.Empty);
        this.vendorUrl = ini.GetValue("VendorURL", "VendorInformation", string.Empty);
        this.version = ini.GetValue("APIImplementationVersion", "VendorInformation", string.Empty);
    }

    /// <summary>
    /// Gets the format type(s) the device supports when communicating
    /// CAN messages with ISO 15765. If no value is present, it is
    /// assumed this API supports all possible ISO 15765 formats.
    /// </summary>
    /// <remarks>
    /// This is generally applicable to Network Adapter Devices
    /// and Mechanisms.<br />
    /// This information is taken from the INI file and is
    /// updated when the INI files are read using
    /// <see cref="Api.ReadVersion" />
    /// </remarks>
    [SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "By API Spec")]
    public IReadOnlyCollection<int> Iso15765FormatsSupported
    {
        get => this.iso15765FormatsSupported;
    }

    /// <summary>
    /// Gets the Address 1 information associated with the company that created the API library.
    /// </summary>
    public string Address1
    {
        get => this.address1;
    }

    /// <summary>
    /// Gets the Address 2 information associated with the company that created the API library.
    /// </summary>
    public string Address2
    {
        get => this.address2;
    }

    /// <summary>
    /// Gets whether the DLL provides autodetection capabilities for attached hardware. This option is primarily
    /// for specific radio products and may not be important for all equipment choices.
    /// Values can be TRUE or FALSE.
    /// </summary>
    public bool? AutoDetectCapable
    {
        get => this.autoDetectCapable;
    }

    /// <summary>
    /// Gets a value indicating whether this RP 1210 System can or cannot
    /// auto baud. This is generally applicable to hardware which will
    /// automatically determine the baud rate on the client.
    /// </summary>
    /// <remarks>
    /// This is generally applicable to Network Adapter Devices
    /// and Mechanisms.<br />
    /// This information is taken from the INI file and is
    /// updated when information is read using
    /// <see cref="Api.ReadVersion" />.
    /// </remarks>
    public bool CanAutoBaud
    {
        get => this.canAutoBaud;
    }

    /// <summary>
    /// Gets the format type(s) the device supports when communicating
    /// CAN messages with the native format of the device. If no
    /// value is present, it is assumed this API supports all native
    /// formats supported by the <see cref="Api" /> class.
    /// </summary>
    /// <remarks>
    /// This is generally applicable to Network Adapter Devices
    /// and Mechanisms.<br />
    /// This information is taken from the INI file and is
    /// updated when the INI files are read using
    /// <see cref="Api.ReadVersion" />.
    /// </remarks>
    [SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "By API Spec")]
    public IReadOnlyCollection<int> CanFormatsSupported
    {
        get => this.canFormatsSupported;
    }

    /// <summary>
    /// Gets the City information associated with the company that created the API library.
    /// </summary>
    public string City
    {
        get => this.city;
    }

    /// <summary>
    /// Gets the country information associated with the company that created the API library.
    /// </summary>
    public string Country
    {
        get => this.country;
    }

    /// <summary>
    /// Gets a value which determines where to direct debug messages. This value should be present anytime
    /// debugging is enabled.
    /// </summary>
    public string DebugFile
    {
        get => this.debugFile;
    }

    /// <summary>
    /// Gets a value which describes, in kilobytes, the maximum size a debug file can reach.
    /// </summary>
    public int? DebugFileSize
    {
        get => this.debugFileSize;
    }

    /// <summary>
    /// Gets the request debug level that should be passed to the
    /// API. If no value is supplied, debugging is disabled.
    /// </summary>
    public Rp1210DebugLevel? DebugLevel
    {
        get => this.debugLevel;
    }

    /// <summary>
    /// Gets the what type of debugging is requested. If the mode is
    /// present, debugging is enabled. If the value is not present
    /// debugging is disabled.
    /// </summary>
    public Rp1210DebugMode? DebugMode
    {
        get => this.debugMode;
    }

    /// <summary>
    /// Gets the devices for this API.
    /// </summary>
    public IReadOnlyCollection<DeviceInformation> Devices
    {
        get => this.devices;
    }

    /// <summary>
    /// Gets the error message index which is described in Table 6.3 - API Error Strings. The
    /// preferred language is determined from the system default language / locale of the
    /// environment in which the API is run.
    /// </summary>
    public string ErrorString
    {
        get => this.errorString;
    }

    /// <summary>
    /// Gets the fax number where the vendor can be contacted.
    /// </summary>
    public string Fax
    {
        get => this.fax;
    }

    /// <summary>
    /// Gets the SAE J1708(1993) protocol format types this API supports.
    /// </summary>
    [SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "By API Spec")]
    public IReadOnlyCollection<int> J1708FormatsSupported
    {
        get => this.j1708FormatsSupported;
    }

    /// <summary>
    /// Gets the number of J1939 addresses supported by the API. If a number is
    /// not specified the number of addresses will default to 1.
    /// </summary>
    public int J1939Addresses
    {
        get => this.j1939Addresses;
    }

    /// <summary>
    /// Gets the SAE J1939(2000) protocol format types this API supports.
    /// </summary>
    [SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "By API Spec")]
    public IReadOnlyCollection<int> J1939FormatsSupported
    {
        get => this.j1939FormatsSupported;
    }

    /// <summary>
    /// Gets the message to display in a debug file if the requested debug file
    /// exceeds its maximum size. If no value is supplied, a default message is
    /// supplied. The preferred language is determined from the system default
    /// language / locale of the environment in which the API is run.
    /// </summary>
    public string MessageString
    {
        get => this.messageString;
    }

    /// <summary>
    /// Gets the Vendor's Name information for this API.
    /// </summary>
    public string Name
    {
        get => this.name;
    }

    /// <summary>
    /// Gets the number of RTS/CTS sessions possible with the ECU.
    /// </summary>
    public int? NumberOfRtsCtsSessions
    {
        get => this.numberOfRtsCtsSessions;
    }

    /// <summary>
    /// Gets the Vendor's Postal Code information for this API.
    /// </summary>
    public string Postal
    {
        get => this.postal;
    }

    /// <summary>
    /// Gets the J1939 protocols supported by the API.
    /// </summary>
    [SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "By API Spec")]
    public IReadOnlyCollection<ProtocolInformation> Protocols
    {
        get => this.protocols;
    }

    /// <summary>
    /// Gets a string representation as to what DLL this section of the INI file is valid for. No specific format
    /// should be required, but a maximum of 30 characters in length should be used. The string should be human
    /// readable to aid in interoperability. It is recommended that the base name of the DLL be used
    /// (Drive, Path, Extension should be omitted). For example, one DLL per file might set this value to
    /// ABCRP1210.dll. A DLL that can be used to access more than one product could use ABCRP1210.dll;XYZ134.dll,
    /// etc.
    /// </summary>
    public string Rp1210
    {
        get => this.rp1210;
    }

    /// <summary>
    /// Gets the State information associated with the company that created the API library.
    /// </summary>
    public string State
    {
        get => this.state;
    }

    /// <summary>
    /// Gets the telephone number where the vendor can be contacted.
    /// </summary>
    public string Telephone
    {
        get => this.telephone;
    }

    /// <summary>
    /// Gets a string containing a letter representation as to whether the API uses the host
    /// machine's clock or a card's high-resolution timer for obtaining timestamp values.
    /// </summary>
    /// <remarks>
    /// Some applications may wish to synchronize the timestamp values of 1939 messages onto a
    /// common time base. When the host machine's clock is used for timestamps, this is
    /// usually less accurate than a dedicated timer card's counters. If the host machine is
    /// running in a multi-tasking operating system, it may not be possible for the API's DLL
    /// to obtain timing values with 1 ms accuracy, while the proper task servicing the
    /// message is waiting for the packet. Therefore, the value returned by the timestamp may be
    /// slightly later than the actual arrival time. Timestamps (within limits described below)
    /// should be accurate to 1 ms from their actual arrival at the client's port.
    /// Some dedicated timer cards have internal high-precision timers at their disposal.
    /// Generally, client's using the Microsoft Windows Operating System will have two methods
    /// for reading the counter. One method reads the counter directly as an unsigned 64 bit
    /// integer. This requires less overhead of the API library, but would necessarily consume
    /// 24-bits of the 64-bit number that is returned by the API. The second way to read the
    /// counter returns the open value to the client's buffer in a 8.3 format (24-bit integer,
    /// 8-bit fraction). Here the value is a little easier for the API library to derive and
    /// the msb of the LSB (least significant byte) would represent a resolution of 1 ms.
    /// Therefore, the 24 bits of integer would allow values representing about 4 hours.
    /// </remarks>
    [SuppressMessage("Design", "CA1056:URI-like properties should not be strings", Justification = "By API Spec")]
    public string TimestampWeight
    {
        get => this.timestampWeight;
    }

    /// <summary>
    /// Gets the URL for the API vendor.
    /// </summary>
    [SuppressMessage("Design", "CA1056:URI-like properties should not be strings", Justification = "By API Spec")]
    public string VendorUrl
    {
        get => this.vendorUrl;
    }

    /// <summary>
    /// Gets a value which directly corresponds to the implementation's currently released version number.
    /// It is recommended that the vendor implement this as a preprocessor definition that is set
    /// in the source code and have the version number match the major and minor version numbers for the release.
    /// </summary>
    public string Version
    {
        get => this.version;
    }

    /// <summary>
    /// Constructs the device information.
    /// </summary>
    /// <param name="ini">Ini file.</param>
    /// <param name="deviceIds">Device ids.</param>
    /// <returns>The devices that could be loaded.</returns>
    private ReadOnlyCollection<DeviceInformation> LoadDevices(Ini ini, IReadOnlyCollection<int> deviceIds)
    {
        // Keeps the order of deviceIds. Ids whose device cannot be loaded (null result) are left
        // out, so the count may be below deviceIds.Count. Duplicate ids are not filtered here.
        var r = new List<DeviceInformation>(deviceIds.Count);

        foreach (var x in deviceIds)
        {
            var pc = DeviceInformation.LoadDeviceFromIni(this, ini, x);

            if (pc is not null)
            {
                r.Add(pc);
            }
        }

        // The list is local, so the read-only wrapper is the only access to it.
        return r.AsReadOnly();
    }

    /// <summary>
    /// Constructs the protocol information.
    /// </summary>
    /// <param name="ini">Ini file.</param>
    /// <param name="protocolIds">Protocol ids.</param>
    /// <param name="deviceConfig">Device information.</param>
    /// <returns>The protocols that could be loaded.</returns>
    private ReadOnlyCollection<ProtocolInformation> LoadProtocols(Ini ini, IReadOnlyCollection<int> protocolIds, IReadOnlyCollection<DeviceInformation> deviceConfig)
    {
        // Same rules as LoadDevices: order is kept, null results are dropped and duplicates are
        // not filtered. deviceConfig is the device collection already loaded by the constructor.
        var r = new List<ProtocolInformation>(protocolIds.Count);

        foreach (var x in protocolIds)
        {
            var pc = ProtocolInformation.LoadFromIniFile(this, ini, x, deviceConfig);

            if (pc is not null)
            {
                r.Add(pc);
            }
        }

        return r.AsReadOnly();
    }
}
