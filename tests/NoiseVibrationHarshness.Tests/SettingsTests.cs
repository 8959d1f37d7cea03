using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Settings;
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
    }
}
