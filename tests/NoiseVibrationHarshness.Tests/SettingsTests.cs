using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.VehicleDetails;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class SettingsTests
    {
        private readonly Host host;

        public SettingsTests(Host host) => this.host = host;

        /// <summary>
        /// Reads a private field of the plug-in by name. A renamed field makes GetField return
        /// null, and this throws.
        /// </summary>
        private static T Field<T>(VibrationAnalyser plugIn, string name) =>
            (T)typeof(VibrationAnalyser).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);

        // N6: Options > save settings writes CustomSettings.xml; the plug-in reads it back as it starts.
        [Fact]
        public void N06_SavedCustomSettingsLoadBack()
        {
            var plugIn = host.OpenPlugIn();
            var options = Field<AdvancedOptions>(plugIn, "advancedOptions");
            string file = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, "CustomSettings.xml");
            // Deleted first, so the file read below is the one this save writes.
            host.Ui(() => File.Delete(file));

            // Saved as 3 and changed to 1 before loading, so only a real load brings 3 back.
            host.Ui(() => options.ScanTimeIndex = 3);
            // The first item of the plug-in's menu is the save-settings command.
            host.Ui(() => plugIn.Menu.DropDownItems[0].PerformClick());
            Assert.Contains("<NvhPluginSettings>", File.ReadAllText(file));

            host.Ui(() => options.ScanTimeIndex = 1);
            bool loaded = host.Ui(() => (bool)typeof(VibrationAnalyser).GetMethod("TryLoadCustomSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null));
            Assert.True(loaded);
            Assert.Equal(3, options.ScanTimeIndex);
        }

        // N7: the channel set-up's hardware configuration is saved with the settings and read back with the scope.
        [Fact]
        public void N07_TheHardwareConfigurationSavesAndLoads()
        {
            var plugIn = host.OpenPlugIn();
            var hardware = host.Ui(() => Field<VibrationSettings>(plugIn, "vibrationSettings").NvhHardwareConfiguration);
            foreach (var chosen in new[] { SensorSetup.ThreeAxis, SensorSetup.SingleAxis })
            {
                host.Ui(() => hardware.SensorSetup = chosen);
                host.Ui(() => plugIn.Menu.DropDownItems[0].PerformClick());
                // Switched to the other set-up after saving, so the load has to restore the chosen
                // one.
                host.Ui(() => hardware.SensorSetup = chosen == SensorSetup.SingleAxis ? SensorSetup.ThreeAxis : SensorSetup.SingleAxis);
                bool loaded = host.Ui(() => (bool)typeof(VibrationAnalyser).GetMethod("TryLoadChannelSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null));

                Assert.True(loaded);
                Assert.Equal(chosen, host.Ui(() => Field<VibrationSettings>(plugIn, "vibrationSettings").NvhHardwareConfiguration.SensorSetup));
                // The cast relies on SensorSetup and NvhBoxMode sharing numeric values for the
                // same axes.
                Assert.Equal((NvhBoxMode)chosen, host.Ui(() => hardware.NvhBoxConfigurations.Single().NvhBoxMode)); // its one box, of the same axes
            }
            var mode = host.Ui(() => Host.All(host.Form).OfType<ComboBox>().Single(c => c.Name == "comboBoxMode"));
            // GetItemText gives the text the combo box shows.
            Assert.Contains("Single axis", host.Ui(() => mode.Items.Cast<object>().Select(mode.GetItemText).ToList())); // the set-up's name, not its item's ToString
        }

        // N6 with N8: the vehicle in the powertrain editor is saved with the settings and read back (the editor
        // looked for an element of another name than the one the powertrain writes).
        [Fact]
        public void N06_TheEditorsVehicleSavesAndLoadsWithTheSettings()
        {
            var plugIn = host.OpenPlugIn();
            var services = (System.IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var powertrain = (IPowertrain)services.GetService(typeof(IPowertrain));
            host.Ui(() => { powertrain.Model.Make = "Savedmake"; powertrain.Engine.CylinderCount = 6; powertrain.FrontTire = new Tire(205, 55, 16, new DataTypes.TireCorrectionFactorsLookup(1.0)); });
            host.Ui(() => plugIn.Menu.DropDownItems[0].PerformClick());

            // Changed after saving, so the load must put back "Savedmake" and 6.
            host.Ui(() => { powertrain.Model.Make = "Other"; powertrain.Engine.CylinderCount = 3; });
            Assert.True(host.Ui(() => (bool)typeof(VibrationAnalyser).GetMethod("TryLoadCustomSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null)));

            Assert.Equal("Savedmake", powertrain.Model.Make);
            Assert.Equal(6, powertrain.Engine.CylinderCount);
            Assert.Equal("205/55 R16", powertrain.FrontTire.ToString());
        }
    }
}
