using Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

namespace Velbebex.VehicleCommunications.Rp1210.DriverLocation;

/// <summary>
/// The files of an RP1210 vendor: its INI file and its driver library.
/// </summary>
public sealed class VendorFiles
{
    private VendorInformation? vendorInformation;

    public VendorFiles(string iniFilename, string driverDllFilename)
    {
        IniFilename = iniFilename;
        DriverDllFilename = driverDllFilename;
    }

    /// <summary>Compares vendor files by their file names.</summary>
    public static IEqualityComparer<VendorFiles> EqualityComparer { get; } = new FileNameComparer();

    public string IniFilename { get; }

    public string DriverDllFilename { get; }

    /// <summary>Gets what the vendor INI file says, read when first asked for.</summary>
    public VendorInformation VendorInformation => vendorInformation ??= new VendorInformation(IniFilename);

    public override string ToString() => $"{IniFilename} ({DriverDllFilename})";

    private sealed class FileNameComparer : IEqualityComparer<VendorFiles>
    {
        public bool Equals(VendorFiles? x, VendorFiles? y) =>
            ReferenceEquals(x, y) || (x is not null && y is not null
                && string.Equals(x.IniFilename, y.IniFilename, StringComparison.OrdinalIgnoreCase)
                && string.Equals(x.DriverDllFilename, y.DriverDllFilename, StringComparison.OrdinalIgnoreCase));

        public int GetHashCode(VendorFiles obj) =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.IniFilename) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DriverDllFilename);
    }
}
