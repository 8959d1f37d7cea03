/*
 * Describes a J2534 pass-thru device from its registry subkey name, vendor, driver DLL and
 * configuration program, with a fixed read-only list of six selectable protocols. The is32on64
 * flag sets both the display name suffix and RequiresOutOfProcessCom, and ToString uses the latter
 * to report bitness.
 */
using Velbebex.VehicleCommunications;

namespace Velbebex.Automotive.VehicleCommunicationInterface;

public class J2534InterfaceDescriptor : IVehicleCommunicationInterfaceDescriptor
{
    public J2534InterfaceDescriptor(string passthruSupportSubkeyName, string name, string vendor, string driverDllFilename, string configurationApplicationExecutableFilename,
        bool is32on64)
    {
        SelectableProtocols = (new[] { "CAN", "CAN_PS", "ISO15765", "ISO15765_PS", "OP20_CAN_500", "OP10_CAN_250" }).ToList().AsReadOnly();
        PassthruSupportSubkeyName = passthruSupportSubkeyName;
        Name = name;
        Vendor = vendor;
        DriverDllFilename = driverDllFilename;
        ConfigurationApplicationExecutableFilename = configurationApplicationExecutableFilename;
        // For example, name "Box" with is32on64 true gives "Box (x64)" and out-of-process COM;
        // with false it gives "Box (x32)".
        DisplayName = is32on64 ? Name + " (x64)" : Name + " (x32)";
        RequiresOutOfProcessCom = is32on64;
    }

    public string DisplayName { get; }

    public string Name { get; }

    public string Vendor { get; }

    public string DriverDllFilename { get; }

    public string ConfigurationApplicationExecutableFilename { get; }

    public string PassthruSupportSubkeyName { get; }

    public bool RequiresOutOfProcessCom { get; }

    public IEnumerable<string> SelectableProtocols { get; }

    public CustomVehicleInterfaceType CustomVehicleType => CustomVehicleInterfaceType.J2534;

    public override string ToString()
    {
        // 64-bit is reported only when a 64-bit process loads the driver in process; a 64-bit
        // process with RequiresOutOfProcessCom reports 32-bit.
        string bitness = Environment.Is64BitProcess && !RequiresOutOfProcessCom
            ? "64-bit"
            : "32-bit";
        return $"J2534: {DisplayName} [{bitness}]. DLL: '{DriverDllFilename}'. Available protocols: {string.Join(", ", SelectableProtocols)}.";
    }
}
