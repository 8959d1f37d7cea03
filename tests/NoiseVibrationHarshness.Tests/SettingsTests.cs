using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class SettingsTests
    {
        private readonly Host host;

        public SettingsTests(Host host) => this.host = host;

        private static T Field<T>(VibrationAnalyser plugIn, string name) =>
            (T)typeof(VibrationAnalyser).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);

        // N6: Options > save settings writes CustomSettings.xml; the plug-in reads it back as it starts.
        [Fact]
        public void N06_SavedCustomSettingsLoadBack()
        {
            var plugIn = host.OpenPlugIn();
            var options = Field<AdvancedOptions>(plugIn, "advancedOptions");
            string file = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, "CustomSettings.xml");
            host.Ui(() => File.Delete(file));

            host.Ui(() => options.ScanTimeIndex = 3);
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
            var chosen = host.Ui(() => hardware.SensorSetup) == SensorSetup.SingleAxis ? SensorSetup.ThreeAxis : SensorSetup.SingleAxis;

            host.Ui(() => hardware.SensorSetup = chosen);
            host.Ui(() => plugIn.Menu.DropDownItems[0].PerformClick());
            host.Ui(() => hardware.SensorSetup = chosen == SensorSetup.SingleAxis ? SensorSetup.ThreeAxis : SensorSetup.SingleAxis);
            Assert.NotEqual(chosen, host.Ui(() => hardware.SensorSetup));
            bool loaded = host.Ui(() => (bool)typeof(VibrationAnalyser).GetMethod("TryLoadChannelSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null));

            Assert.True(loaded);
            Assert.Equal(chosen, host.Ui(() => Field<VibrationSettings>(plugIn, "vibrationSettings").NvhHardwareConfiguration.SensorSetup));
        }
    }
}