using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.Tachometer;
using QuavoRix.EventTypes;
using TorleLia.BrivaVik.Core.Units;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class TachTests
    {
        private readonly Host host;

        public TachTests(Host host) => this.host = host;

        // N9: with the tacho source "OBD via the vehicle interface" and the ELM327 adapter (stubs/elm327, on its
        // pseudo-terminal) as the interface, the plug-in's tacho reports the engine speed the vehicle's engine ECU
        // answers to OBD-II 01 0C: A and B of ((A * 256) + B) / 4.
        [Fact]
        public void N09_TheTachoReportsTheEngineSpeedTheEcuAnswersOverTheVehicleInterface()
        {
            const double ecuRpm = 1712.6;
            // 1712.6 rpm × 4 = 6850.4, rounded to 6850 quarter revolutions, which reads back as
            // 1712.5. A multiple of 0.25 compares exactly as a double.
            var expected = (int)(ecuRpm * 4 + 0.5) / 4.0; // A * 256 + B, the quarter revolutions a minute the ECU sends
            // The tacho can raise its event on another thread than the one waiting, hence the
            // concurrent queue.
            var rpms = new ConcurrentQueue<double>();
            EventHandler<ValueCapturedEventArgs<double>> captured = (_, e) => rpms.Enqueue(e.Data);
            // Invariant culture, so the variable holds a decimal point whatever the machine's
            // culture.
            OverElm327(host, host.OpenPlugIn(), "VCI_STUB_RPM", ecuRpm.ToString(CultureInfo.InvariantCulture), tach =>
            {
                host.Ui(() => tach.RpmCaptured += captured);
                try
                {
                    Host.WaitUntil(() => rpms.Contains(expected));
                }
                finally
                {
                    // Removed in finally, so a failed wait leaves no handler on the tacho.
                    host.Ui(() => tach.RpmCaptured -= captured);
                }
            });
        }

        // N9: in the tacho's ECU data page (its WPF view cannot load under Mono), unticking "protocol connection" chooses
        // the vehicle type selection instead, and it stays chosen.
        [Fact]
        public void N09_TheEcuDataPageSwitchesToVehicleTypeSelection()
        {
            var plugIn = host.OpenPlugIn();
            var services = (IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var (protocolConnection, vehicleTypeSelection) = host.Ui(() =>
            {
                using var page = ActivatorUtilities.CreateInstance<EcuDataConfigurationViewModel>(services);
                page.ProtocolConnectionSelected = false;
                var chosen = (page.ProtocolConnectionSelected, page.TachController.UseVehicleTypeSelection);
                page.ProtocolConnectionSelected = true;
                return chosen;
            });

            Assert.False(protocolConnection);
            Assert.True(vehicleTypeSelection);
        }

        // N9: the road speed a D-PDU (ISO 22900) vehicle interface reads is OBD-II 01 0D, in km/h (87 km/h of the D-PDU
        // stand-in reads back as 87 in Velbebex.VehicleCommunications.Tests); the tacho reports it in the road speed unit chosen.
        [Fact]
        public void N09_TheTachoReportsTheRoadSpeedOfTheVehicleInterfaceInTheChosenUnit()
        {
            var plugIn = host.OpenPlugIn();
            var tach = (ITachController)typeof(VibrationAnalyser).GetMethod("GetTachController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var received = typeof(TachController).GetMethod("OnIso22900DataReceived", BindingFlags.NonPublic | BindingFlags.Instance);
            var unit = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(OptionConstants.MeasuredValues.RoadSpeedUnit);
            // The road speed unit is a shared option; the chosen value is put back in finally.
            var chosen = unit.Value;
            var speeds = new ConcurrentQueue<VehicleSpeed>();
            EventHandler<ValueCapturedEventArgs<VehicleSpeed>> captured = (_, e) => speeds.Enqueue(e.Data);
            host.Ui(() =>
            {
                tach.RoadSpeedCaptured += captured;
                try
                {
                    foreach (var roadSpeedUnit in new[] { RoadSpeedUnits.Kph, RoadSpeedUnits.Mph })
                    {
                        unit.Value = roadSpeedUnit;
                        // The handler is called directly, with no sender, once for each unit.
                        received.Invoke(tach, new object[] { null, new Iso22900MessageUpdateEventArgs(87, Iso22900MessageUpdateEventArgs.DataType.RoadSpeed) });
                    }
                }
                finally
                {
                    tach.RoadSpeedCaptured -= captured;
                    unit.Value = chosen;
                }
            });

            // 87 km/h ÷ 1.609344 = 54.06 mph. The queue keeps the order of the two calls.
            Assert.Equal(new[] { "87.00 km/h", "54.06 mph" }, speeds.Select(s => s.Value.ToString("F2", CultureInfo.InvariantCulture) + " " + (s.UnitsAreMilesPerHour ? "mph" : "km/h")).ToArray());
        }

        /// <summary>
        /// Runs <paramref name="test"/> with the plug-in's tacho source "OBD via the vehicle interface" connected to the
        /// ELM327 adapter (stubs/elm327, on its pseudo-terminal), the stand-in vehicle's <paramref name="setting"/> set to
        /// <paramref name="value"/> meanwhile.
        /// </summary>
        internal static void OverElm327(Host host, VibrationAnalyser plugIn, string setting, string value, Action<ITachController> test)
        {
            // Set before the adapter starts and cleared only after it stops.
            Environment.SetEnvironmentVariable(setting, value);
            var port = new StringBuilder(256);
            // The adapter writes its port name into this buffer of at most 256 characters; 0 means
            // it started.
            Assert.Equal(0, elm327_start(port, port.Capacity));
            var tach = (ITachController)typeof(VibrationAnalyser).GetMethod("GetTachController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            try
            {
                host.Ui(() =>
                {
                    tach.TachometerInputType = TachInputType.OBDScan;
                    tach.VehicleCommunicationInterfaceDescriptor = new ElmInterfaceDescriptor(port.ToString());
                    tach.ConnectVci();
                });
                test(tach);
            }
            finally
            {
                // Disconnected before the adapter is stopped. The input type is reset so later
                // tests start with no tacho source.
                host.Ui(() =>
                {
                    tach.DisconnectVci();
                    tach.TachometerInputType = TachInputType.None;
                });
                elm327_stop();
                Environment.SetEnvironmentVariable(setting, null);
            }
        }

        [DllImport("libelm327adapter")]
        private static extern int elm327_start(StringBuilder port, int size);

        [DllImport("libelm327adapter")]
        private static extern void elm327_stop();
    }
}
