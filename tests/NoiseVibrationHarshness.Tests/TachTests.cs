using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using NoiseVibrationHarshness.Tach;
using QuavoRix.EventTypes;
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
            var expected = (int)(ecuRpm * 4 + 0.5) / 4.0; // A * 256 + B, the quarter revolutions a minute the ECU sends
            var rpms = new ConcurrentQueue<double>();
            EventHandler<ValueCapturedEventArgs<double>> captured = (_, e) => rpms.Enqueue(e.Data);
            OverElm327(host, host.OpenPlugIn(), "VCI_STUB_RPM", ecuRpm.ToString(CultureInfo.InvariantCulture), tach =>
            {
                host.Ui(() => tach.RpmCaptured += captured);
                try
                {
                    Host.WaitUntil(() => rpms.Contains(expected));
                }
                finally
                {
                    host.Ui(() => tach.RpmCaptured -= captured);
                }
            });
        }

        /// <summary>
        /// Runs <paramref name="test"/> with the plug-in's tacho source "OBD via the vehicle interface" connected to the
        /// ELM327 adapter (stubs/elm327, on its pseudo-terminal), the stand-in vehicle's <paramref name="setting"/> set to
        /// <paramref name="value"/> meanwhile.
        /// </summary>
        internal static void OverElm327(Host host, VibrationAnalyser plugIn, string setting, string value, Action<ITachController> test)
        {
            Environment.SetEnvironmentVariable(setting, value);
            var port = new StringBuilder(256);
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
