using System;
using System.IO;
using System.Linq;
using System.Threading;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.RP1210;
using Xunit;

namespace Velbebex.Automotive.Tests;

/// <summary>L9 over the J2534 stand-in (stubs/j2534/libpassthruvehicle.so), loaded through WindowsVciFunctionLibrary.</summary>
public sealed class J2534Tests : IDisposable
{
    /// <summary>
    /// Reset runs before and after each test, so state one test leaves does not reach the next.
    /// </summary>
    public J2534Tests() => Vehicle.Reset();

    public void Dispose() => Vehicle.Reset();

    [Fact]
    public void FindsTheJ2534InterfaceItsVendorRegistered()
    {
        var descriptor = Vehicle.FindJ2534Interface();

        Assert.Equal(Vehicle.StandIn("libpassthruvehicle.so"), descriptor.DriverDllFilename);
        Assert.False(descriptor.RequiresOutOfProcessCom);
        Assert.Contains("ISO15765", descriptor.SelectableProtocols);
    }

    [Fact]
    public void FindsTheRp1210VendorsTheMasterIniListsUnderItsVendorsSection()
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        try
        {
            // API.ini names the vendors under [VENDORS]. Each vendor's 32-suffixed .ini and .dll
            // must exist in the given folder for the vendor to be found.
            File.WriteAllText(Path.Combine(folder, "API.ini"), "[VENDORS]\r\nNAMES=Velbebex\r\n");
            File.WriteAllText(Path.Combine(folder, "Velbebex32.ini"), string.Empty);
            File.WriteAllText(Path.Combine(folder, "Velbebex32.dll"), string.Empty);

            var vendor = Rp1210DriverInformationLocator.FindVendorFiles(Path.Combine(folder, "API.ini"), folder, new[] { folder }).Single();

            Assert.Equal(Path.Combine(folder, "Velbebex32.dll"), vendor.DriverDllFilename);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void StreamsEngineAndRoadSpeedAndReadsTheVin()
    {
        using var handler = Vehicle.StartHandler(new VciAndProtocol(Vehicle.FindJ2534Interface(), "ISO15765"));

        var values = Vehicle.Stream(handler, "Engine speed", "Road speed");

        Assert.Equal(Vehicle.Rpm, values["Engine speed"]);
        Assert.Equal(Vehicle.SpeedKph, values["Road speed"]);
        Assert.Equal(Vehicle.J2534DeviceName, handler.VciName);
        Assert.Equal(Vehicle.Vin, handler.VehicleIdentificationNumber);
        Assert.True(handler.IsVehicleConnected());

        Environment.SetEnvironmentVariable("VCI_STUB_RPM", "812.5");
        Assert.True(SpinWait.SpinUntil(() => values["Engine speed"] == 812.5, TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void ReadsTheDidsOfAUdsVehicleType()
    {
        var udsVehicle = DefinitionTests.LoadDefaultVehicleTypes().Categories.Single().VehicleTypes.Single(t => t.Name.StartsWith("UDS"));
        // Set before the handler starts and cleared in finally, so other tests see the default
        // temperature.
        Environment.SetEnvironmentVariable("VCI_STUB_COOLANT_C", "85");
        try
        {
            using var handler = Vehicle.StartHandler(new VciAndProtocol(Vehicle.FindJ2534Interface(), "ISO15765"), udsVehicle);

            var values = Vehicle.Stream(handler, "Engine speed", "Coolant temperature");

            Assert.Equal(Vehicle.Rpm, values["Engine speed"]);
            Assert.Equal(85.0, values["Coolant temperature"]);
            Assert.Equal(Vehicle.Vin, handler.VehicleIdentificationNumber);
        }
        finally
        {
            Environment.SetEnvironmentVariable("VCI_STUB_COOLANT_C", null);
        }
    }

    [Fact]
    public void ConnectsThroughWwhObdOnceTheEcuScanFindsTheEngineEcu()
    {
        var configuration = new AdvancedConfiguration();
        // One WWH-OBD configuration that detects at most one ECU, answering on 0x7E8 with flow
        // control 0x7E0.
        configuration.WwhObdIso15765Configurations.Add(new WwhObdIso15765AdvancedConfiguration
        {
            Enabled = true,
            Name = "WWH-OBD, 11 bit",
            CanIdSizeForConnection = CanIdSize.CanIdWith11Bits,
            BaudRates = { 500000 },
            DefaultBroadcastAddress = new CanAddress(CanIdSize.CanIdWith11Bits, 0x7E0),
            MaximumEcuDetectionCount = 1,
            EcuDetectionRanges = { new FlowControlFilterRange("07E8", "07E0", CanIdSize.CanIdWith11Bits) },
            DataIdentifiers = { new WwhObdDataIdentifier { DataIdentifier = 0xF40D, Type = WwhObdDidType.RoadSpeed } },
        });
        using var handler = Vehicle.StartHandler(new VciAndProtocol(Vehicle.FindJ2534Interface(), "Use WWH-OBD To Get PIDs"), configuration: configuration);

        // Starts streaming with a name that has no value. Connection only comes after the ECU
        // scan, hence the wait.
        Vehicle.Stream(handler, "no value before the DID support is known");

        Assert.True(SpinWait.SpinUntil(handler.IsVehicleConnected, TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void ALowBatteryKeepsTheVehicleDisconnected()
    {
        // 4.8 V keeps the vehicle disconnected. After the 500 ms wait no value may exist, then
        // 12.6 V must bring values within 20 s.
        Environment.SetEnvironmentVariable("VCI_STUB_VBATT_MV", "4800");
        using var handler = Vehicle.StartHandler(new VciAndProtocol(Vehicle.FindJ2534Interface(), "ISO15765"));

        var values = Vehicle.Stream(handler, "nothing before the battery is charged");
        Thread.Sleep(500);

        Assert.Empty(values);
        Assert.False(handler.IsVehicleConnected());
        Environment.SetEnvironmentVariable("VCI_STUB_VBATT_MV", "12600");
        Assert.True(SpinWait.SpinUntil(() => values.ContainsKey("Engine speed"), TimeSpan.FromSeconds(20)));
    }

    [Fact]
    public void AnUnpluggedInterfaceIsNotOpened()
    {
        Environment.SetEnvironmentVariable("VCI_STUB_UNPLUGGED", "1");
        using var handler = Vehicle.StartHandler(new VciAndProtocol(Vehicle.FindJ2534Interface(), "ISO15765"));

        Vehicle.Stream(handler, "nothing from an unplugged interface");

        // An unplugged interface is never opened, so the state stays at connecting and VciName
        // stays empty.
        Assert.Equal(VciStateMachineState.ConnectingToVehicleCommunicationInterface, handler.StateMachineState);
        Assert.Equal(string.Empty, handler.VciName);
    }
}
