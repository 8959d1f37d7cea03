using System;
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui;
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
            var plugIn = host.OpenPlugIn();
            TachTests.OverElm327(host, plugIn, "VCI_STUB_VIN", acquired, _ =>
            {
                // Ask only once the VIN from the adapter has reached the plug-in. Otherwise the
                // dialog would have no acquired VIN to offer.
                Host.WaitUntil(() => plugIn.Vin == acquired);

                // This is posted, not invoked, because UseAcquiredVin shows a modal dialog and
                // returns only once it closes. EndInvoke below collects its answer.
                var asked = host.Form.BeginInvoke(new Func<bool>(() => plugIn.UseAcquiredVin("ENTERED0000000000")));
                var form = Host.WaitFor(() => host.Ui(() => Application.OpenForms.OfType<VehicleDetailsOptionsForm>().FirstOrDefault(f => f.Visible)));
                // The texts are read before the button is clicked: entered first, acquired second.
                var shown = host.Ui(() => new[] { "l_UserEnteredVin", "l_AcquiredVin" }.Select(n => form.Controls.Find(n, true)[0].Text).ToArray());
                host.Ui(() => ((Button)form.Controls.Find("b_UseGatheredVin", true)[0]).PerformClick());

                Assert.Equal(new[] { "ENTERED0000000000", acquired }, shown);
                Assert.True((bool)host.Form.EndInvoke(asked));
            });
        }
    }
}
