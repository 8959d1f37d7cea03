using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents a <see cref="VERSION_INFO"/> structure.
/// </summary>
[SuppressMessage("Performance", "CA1815:Override equals and operator equals on values", Justification = "Unsupported by CLR")]
public readonly struct VersionInformation
{
    /// <summary>
    /// The field order and types define the marshaled layout, since struct fields are laid out
    /// sequentially by default. Reordering, inserting or retyping a field shifts every later
    /// offset.
    /// </summary>
    private readonly uint dwAPIPart1StdVersion;
    private readonly uint dwAPIPart2StdVersion;
    private readonly uint dwHardwareSerial;
    /// <summary>
    /// The name is marshaled as an inline buffer of 64 characters rather than a pointer. Longer
    /// text is truncated, and changing SizeConst moves every field after it. The other three string
    /// fields follow the same rule.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    private readonly string szHardwareName;
    /// <summary>
    /// Version and date words are stored raw and decoded by PackedDateVersion on every property
    /// read, with no caching.
    /// </summary>
    private readonly uint dwHardwareVersion;
    private readonly uint dwHardwareDate;
    /// <summary>
    /// This value is exposed raw without any decoding.
    /// </summary>
    private readonly uint dwHardwareInterface;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    private readonly string szFirmwareName;
    private readonly uint dwFirmwareVersion;
    private readonly uint dwFirmwareDate;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    private readonly string szVendorName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    private readonly string szAPISoftwareName;
    /// <summary>
    /// This is the last field, so its position and that of the date after it depend on the total
    /// size of every field above.
    /// </summary>
    private readonly uint dwAPISoftwareVersion;
    private readonly uint dwAPISoftwareDate;

    /// <summary>
    /// Gets <see cref="Version"/> of API standard according to the DLL.
    /// </summary>
    public Version Part1StandardVersion => PackedDateVersion.DecodeVersion(this.dwAPIPart1StdVersion);

    /// <summary>
    /// Gets <see cref="Version"/> of API standard according to the DLL.
    /// </summary>
    public Version Part2StandardVersion => PackedDateVersion.DecodeVersion(this.dwAPIPart2StdVersion);

    /// <summary>
    /// Gets hardware serial number.
    /// </summary>
    public uint HardwareSerialNumber => this.dwHardwareSerial;

    /// <summary>
    /// Gets a description string of the VCI hardware.
    /// </summary>
    public string HardwareName => this.szHardwareName;

    /// <summary>
    /// Gets hardware version in numeric format.
    /// </summary>
    public Version HardwareVersion => PackedDateVersion.DecodeVersion(this.dwHardwareVersion);

    /// <summary>
    /// Gets hardware production date.
    /// </summary>
    public DateTime HardwareDate => PackedDateVersion.DecodeDate(this.dwHardwareDate);

    /// <summary>
    /// Gets obsolete, use the extended sets APIs.
    /// </summary>
    public uint HardwareInterface => this.dwHardwareInterface;

    /// <summary>
    /// Gets firmware name.
    /// </summary>
    public string FirmwareName => this.szFirmwareName;

    /// <summary>
    /// Gets <see cref="Version"/> of the DLL to communicate with the VCI.
    /// </summary>
    public Version FirmwareVersion => PackedDateVersion.DecodeVersion(this.dwFirmwareVersion);

    /// <summary>
    /// Gets firmware production date of DLL to communicate with the VCI.
    /// </summary>
    public DateTime FirmwareDate => PackedDateVersion.DecodeDate(this.dwFirmwareDate);

    /// <summary>
    /// Gets name of the DLL-Vendor.
    /// </summary>
    public string VendorName => this.szVendorName;

    /// <summary>
    /// Gets naming of the API software library.
    /// </summary>
    public string ApiSoftwareName => this.szAPISoftwareName;

    /// <summary>
    /// Gets <see cref="Version"/> of the API software library.
    /// </summary>
    public Version ApiSoftwareVersion => PackedDateVersion.DecodeVersion(this.dwAPISoftwareVersion);

    /// <summary>
    /// Gets creation date of the API software library.
    /// </summary>
    public DateTime ApiSoftwareDate => PackedDateVersion.DecodeDate(this.dwAPISoftwareDate);

    /// <summary>
    /// Gets a <see cref="string"/> that represents the current object.
    /// </summary>
    /// <returns>A <see cref="string"/> that represents the current object.</returns>
    public override string ToString()
        => $"Vendor: \"{this.VendorName}\", uses standard part {this.Part1StandardVersion} and part {this.Part2StandardVersion}.\n" +
           $"(Serial: {this.HardwareSerialNumber}) \"{this.HardwareName}\",\n" +
           $"has hardware version {this.HardwareVersion} produced at {this.HardwareDate}, interface {this.HardwareInterface}.\n" +
           $"{this.FirmwareName} {this.FirmwareVersion} {this.FirmwareDate}.\n" +
           $"SW Library: \"{this.ApiSoftwareName}\" {this.ApiSoftwareVersion} {this.ApiSoftwareDate}";
}
