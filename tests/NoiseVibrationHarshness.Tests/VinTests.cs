using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Tach;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class VinTests
    {
        private readonly Host host;

        public VinTests(Host host) => this.host = host;

        // N18: the VIN the vehicle's engine ECU answers to OBD-II 09 02, read by the tacho's vehicle interface (the ELM327
        // adapter, stubs/elm327, on its pseudo-terminal), reaches the plug-in, which offers it against the VIN the user
        // entered; its button takes the acquired one.
        [Fact]
        public void N18_TheAcquiredVinIsOfferedAndTaken()
        {
            const string acquired = "1VBTEST4567890123";
            Environment.SetEnvironmentVariable("VCI_STUB_VIN", acquired);
            var port = new StringBuilder(256);
            Assert.Equal(0, elm327_start(port, port.Capacity));
            var plugIn = host.OpenPlugIn();
            var tach = (ITachController)typeof(VibrationAnalyser).GetMethod("GetTachController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            try
            {
                host.Ui(() =>
                {
                    tach.TachometerInputType = TachInputType.OBDScan;
                    tach.VehicleCommunicationInterfaceDescriptor = new ElmInterfaceDescriptor(port.ToString());
                    tach.ConnectVci();
                });
                Host.WaitUntil(() => plugIn.Vin == acquired);

                var asked = host.Form.BeginInvoke(new Func<bool>(() => plugIn.UseAcquiredVin("ENTERED0000000000")));
                var form = Host.WaitFor(() => host.Ui(() => Application.OpenForms.OfType<VehicleDetailsOptionsForm>().FirstOrDefault(f => f.Visible)));
                var shown = host.Ui(() => new[] { "l_UserEnteredVin", "l_AcquiredVin" }.Select(n => form.Controls.Find(n, true)[0].Text).ToArray());
                host.Ui(() => ((Button)form.Controls.Find("b_UseGatheredVin", true)[0]).PerformClick());

                Assert.Equal(new[] { "ENTERED0000000000", acquired }, shown);
                Assert.True((bool)host.Form.EndInvoke(asked));
            }
            finally
            {
                host.Ui(() =>
                {
                    tach.DisconnectVci();
                    tach.TachometerInputType = TachInputType.None;
                });
                elm327_stop();
                Environment.SetEnvironmentVariable("VCI_STUB_VIN", null);
            }
        }

        [DllImport("libelm327adapter")]
        private static extern int elm327_start(StringBuilder port, int size);

        [DllImport("libelm327adapter")]
        private static extern void elm327_stop();
    }
}
