using System;
using System.IO;
using System.Linq;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Rp1210;
using Velbebex.VehicleCommunications.Rp1210.DriverLocation;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;
using Xunit;

namespace Velbebex.VehicleCommunications.Tests;

/// <summary>L8: an RP1210 J1939 connection to the RP1210 stand-in (stubs/vci/librp1210vehicle.so), found through its vendor INI file.</summary>
public sealed class Rp1210Tests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own folder, which Dispose
    /// deletes.
    /// </summary>
    private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rp1210-" + Guid.NewGuid().ToString("N"))).FullName;

    public Rp1210Tests()
    {
        Environment.SetEnvironmentVariable("VCI_STUB_VIN", "1VBTRUCK000000077");
        Environment.SetEnvironmentVariable("VCI_STUB_RPM", "1612.5");
        Environment.SetEnvironmentVariable("VCI_STUB_SPEED_KPH", "64.25");
    }

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void ReadsTheVendorIniFile()
    {
        var vendor = WriteVendorFiles().VendorInformation;

        Assert.Equal("Simulated VCI", vendor.Name);
        var device = vendor.Devices.Single();
        Assert.Equal(1, device.DeviceId);
        // DeviceString splits at '<' into description and port.
        Assert.Equal(("Simulated adapter", "USB"), (device.DeviceDescription, device.DeviceDescriptionPort));
        Assert.True(device.SupportsJ1939Protocol);
        Assert.Equal(new[] { "250", "500", "Auto" }, vendor.Protocols.Single(x => x.ProtocolString == "J1939").AvailableSpeeds);
        // AvailableSpeeds lists Auto, so the connection string gets the ":Baud=Auto" suffix.
        Assert.Equal(":Baud=Auto", Rp1210ProtocolConnectionStringConverter.CreateAutoFormatIfSupported(vendor));
    }

    [Fact]
    public void ReadsEngineSpeedRoadSpeedAndTheVinOverJ1939()
    {
        var files = WriteVendorFiles();
        using var connection = J1939Connection.CreateConnection(new Rp1210Library(new WindowsVciFunctionLibrary()), files.DriverDllFilename, 1, files.VendorInformation.Devices.Single());
        connection.SetFiltersToAllowRpmVehicleSpeedAndVinMessagesToBeReceived();

        Assert.Equal(1612.5f, Next<ElectronicEngineController1Message>(connection).Rpm);
        Assert.Equal(64.25f, Next<CruiseControlAndVehicleSpeed>(connection).PreferredVehicleSpeedInKph);
        Assert.True(connection.SendVinRequest());
        Assert.Equal("1VBTRUCK000000077", Next<VehicleIdentificationMessage>(connection).VehicleIdentificationNumber);
        var status = connection.GetHardwareStatus();
        Assert.True(status.HardwareDeviceHasBeenLocated && status.J1939LinkHasBeenActivated);
    }

    [Fact]
    public void OnlyFilteredMessagesPassAndEchoesAreMarked()
    {
        var files = WriteVendorFiles();
        // A null device is accepted.
        using var connection = J1939Connection.CreateConnection(new Rp1210Library(new WindowsVciFunctionLibrary()), files.DriverDllFilename, 1, null);

        // With no filter added yet, the first read gives nothing.
        Assert.Null(connection.ReadMessage());
        connection.UseInclusiveFiltering();
        connection.AugmentMessageFiltering(new J1939FilterParameters { ParameterGroupNumber = ParameterGroupNumbers.CruiseControlAndVehicleSpeed });
        // There are 30 reads 10 ms apart and the nulls are dropped. Everything that does arrive
        // has to be CCVS.
        var passed = Enumerable.Range(0, 30).Select(_ => { System.Threading.Thread.Sleep(10); return connection.ReadMessage(); }).Where(x => x is not null).ToList();
        Assert.NotEmpty(passed);
        Assert.All(passed, x => Assert.IsType<CruiseControlAndVehicleSpeed>(x));
        // With echoing on, the request just sent comes back marked as an echo.
        connection.MessageEchoingEnabled = true;
        Assert.True(connection.SendVinRequest());
        var echo = connection.ReadMessage()!;
        Assert.True(echo.IsEchoedMessage);
        Assert.Equal(ParameterGroupNumbers.Request, echo.ParameterGroupNumber);
    }

    /// <summary>The vendor INI file, as the program's INI reader reads it, and the vendor library.</summary>
    private VendorFiles WriteVendorFiles()
    {
        // The second protocol means the J1939 lookup has to choose among several entries.
        var ini = Path.Combine(folder, "SIMVCI32.ini");
        File.WriteAllText(ini, """
            [VendorInformation]
            VendorName=Simulated VCI
            J1939FormatsSupported=1,2
            DeviceList=1
            ProtocolList=1,2

            [DeviceID=1]
            DeviceID=1
            DeviceString=Simulated adapter <USB
            DeviceName=SIMVCI

            [ProtocolID=1]
            ProtocolString=J1939
            ProtocolDescription=SAE J1939
            AvailableSpeeds=250,500,Auto
            AssociatedDevices=1

            [ProtocolID=2]
            ProtocolString=ISO15765
            AssociatedDevices=1
            """);
        return new VendorFiles(ini, Stubs.Path("librp1210vehicle.so"));
    }

    private static T Next<T>(J1939Connection connection) where T : ReceivedJ1939Message
    {
        // Polls for up to 2 s and skips messages of other types.
        var deadline = DateTime.Now.AddSeconds(2);
        while (DateTime.Now < deadline)
        {
            if (connection.ReadMessage() is T message)
            {
                return message;
            }
        }

        throw new TimeoutException($"No {typeof(T).Name}.");
    }
}
