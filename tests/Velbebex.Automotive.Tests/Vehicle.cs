using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.VehicleCommunications.FunctionLibraries;

namespace Velbebex.Automotive.Tests;

/// <summary>The simulated vehicle of the stand-ins and the program's VCI discovery and communication handler over it.</summary>
internal static class Vehicle
{
    internal const string Vin = "1VBTEST4567890123";
    internal const double Rpm = 2104.25;
    internal const double SpeedKph = 87;
    internal const string J2534DeviceName = "Velbebex J2534 simulator";

    static Vehicle()
    {
        // Mono keeps HKEY_LOCAL_MACHINE in the folder MONO_REGISTRY_PATH names: a folder of this test run
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "vehicle-registry-" + Guid.NewGuid().ToString("N"))).FullName);
        // Start from the same vehicle values that Reset restores.
        Reset();
    }

    internal static string StandIn(string fileName) =>
        Path.Combine(Path.GetDirectoryName(typeof(Vehicle).Assembly.Location)!, fileName);

    internal static void Reset()
    {
        Environment.SetEnvironmentVariable("VCI_STUB_VIN", Vin);
        // InvariantCulture keeps the decimal point a '.', giving "2104.25" under any current
        // culture.
        Environment.SetEnvironmentVariable("VCI_STUB_RPM", Rpm.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Environment.SetEnvironmentVariable("VCI_STUB_SPEED_KPH", SpeedKph.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Environment.SetEnvironmentVariable("VCI_STUB_VBATT_MV", null);
        Environment.SetEnvironmentVariable("VCI_STUB_UNPLUGGED", null);
    }

    /// <summary>
    /// Registers the J2534 stand-in as an interface vendor does and lets the program's detector find it. In a 64-bit
    /// process, J2534InterfaceApi reads the 64-bit libraries from PassThruSupport.04.04 itself.
    /// </summary>
    internal static J2534InterfaceDescriptor FindJ2534Interface()
    {
        // CreateSubKey opens the key if it already exists, so a second call rewrites the same
        // vendor values.
        using (var vendor = Registry.LocalMachine.CreateSubKey(@"Software\PassThruSupport.04.04\VENDORS\Velbebex"))
        {
            vendor.SetValue("DEVICE_ID", J2534DeviceName);
            vendor.SetValue("DEVICE_NAME", "Velbebex");
            vendor.SetValue("FUNCTION_LIBRARY", StandIn("libpassthruvehicle.so"));
            vendor.SetValue("VENDOR", string.Empty);
        }

        // With RP1210 and ELM detection off, only the J2534 APIs are enumerated.
        var detector = new VciApiDetector { Rp1210VciDetectionEnabled = false, ElmVciDetectionEnabled = false };
        // Single throws if no descriptor, or more than one, has J2534DeviceName.
        return detector.VehicleCommunicationInterfaceApis
            .Select(api => api.CreateApi(new WindowsVciFunctionLibrary()))
            .SelectMany(api => api.VciDescriptors)
            .OfType<J2534InterfaceDescriptor>()
            .Single(descriptor => descriptor.Name == J2534DeviceName);
    }

    internal static VciCommunicationHandler StartHandler(VciAndProtocol vciAndProtocol, VehicleType vehicleType = null,
        AdvancedConfiguration configuration = null)
    {
        var handler = new VciCommunicationHandler(new VciCommunicationHandlerConstructorArguments
        {
            CustomObdiiStoringClass = new CustomObdiiStoringClass(),
            AdvancedConfiguration = configuration ?? AdvancedConfiguration.GetStandardConfiguration(),
            UserSelectedVciAndProtocol = vciAndProtocol,
            VehicleType = vehicleType,
            ObdiiVinCaptureEnabled = true,
            UdsOnCanVinCaptureEnabled = true,
            ScanInterval = TimeSpan.FromMilliseconds(5),
        });
        // Engine speed is ((A * 256) + B) / 4. For example, A = 32 and B = 225 give 8417 / 4 =
        // 2104.25 rpm.
        handler.SetActiveCommandList(new ObdiiCommandList
        {
            new ObdiiCustom(0x0C, "((A * 256) + B) / 4", "Engine speed", "rpm"),
            new ObdiiCustom(0x0D, "A", "Road speed", "km/h"),
        });
        return handler;
    }

    /// <summary>Lets the handler communicate and collects the values it publishes, by name, until all are there.</summary>
    internal static ConcurrentDictionary<string, double> Stream(VciCommunicationHandler handler, params string[] names)
    {
        var values = new ConcurrentDictionary<string, double>();
        handler.NewPidValueReceived += (_, e) =>
        {
            // Only double results are kept, and an ObdiiCustom result only when its
            // CustomResultState is Success.
            if (e.Request is ObdiiBase<double> value && !(value is ObdiiCustom { CustomResultState: not ObdiiCustomResultState.Success }))
            {
                values[value.Name] = value.Result;
            }
        };
        handler.Enabled = true;
        handler.SetWizardComplete(true);
        handler.UpdateScopeConnectionOpen(true);
        // The wait is 30 s for several names and 3 s for one. The dictionary is returned even on
        // timeout, so callers must check the names they need.
        SpinWait.SpinUntil(() => names.All(values.ContainsKey), TimeSpan.FromSeconds(names.Length > 1 ? 30 : 3));
        return values;
    }
}
