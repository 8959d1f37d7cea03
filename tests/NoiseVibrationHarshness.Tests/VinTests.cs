using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.OBD;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class VinTests
    {
        private readonly Host host;

        public VinTests(Host host) => this.host = host;

        // N18: the VIN the tacho's vehicle interface handler reads reaches the plug-in, which offers it against the
        // VIN the user entered; its button takes the acquired one. (The handler's VIN is set as its reading sets it.)
        [Fact]
        public void N18_TheAcquiredVinIsOfferedAndTaken()
        {
            const string acquired = "1VBTEST4567890123";
            var plugIn = host.OpenPlugIn();
            var tach = typeof(VibrationAnalyser).GetMethod("GetTachController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var handler = new VciCommunicationHandler(new VciCommunicationHandlerConstructorArguments
            {
                CustomObdiiStoringClass = new CustomObdiiStoringClass(),
                AdvancedConfiguration = AdvancedConfiguration.GetDefaultNvhPlugInConfiguration(),
                UserSelectedVciAndProtocol = null,
            });
            host.Ui(() => tach.GetType().GetProperty("VciCommunicationHandler").SetValue(tach, handler));
            typeof(VciCommunicationHandler).GetProperty("VehicleIdentificationNumber").SetValue(handler, acquired);
            Assert.Equal(acquired, plugIn.Vin);

            var asked = host.Form.BeginInvoke(new Func<bool>(() => plugIn.UseAcquiredVin("ENTERED0000000000")));
            var form = Host.WaitFor(() => host.Ui(() => Application.OpenForms.OfType<VehicleDetailsOptionsForm>().FirstOrDefault(f => f.Visible)));
            var shown = host.Ui(() => new[] { "l_UserEnteredVin", "l_AcquiredVin" }.Select(n => form.Controls.Find(n, true)[0].Text).ToArray());
            host.Ui(() => ((Button)form.Controls.Find("b_UseGatheredVin", true)[0]).PerformClick());

            Assert.Equal(new[] { "ENTERED0000000000", acquired }, shown);
            Assert.True((bool)host.Form.EndInvoke(asked));
        }
    }
}
