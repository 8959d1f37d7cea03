using System;
using System.Reflection;
using BrivaVik.Signals;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using Velbebex.Collections.Generic.SparseArrayTools;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class CalibrationTests
    {
        private readonly Host host;

        public CalibrationTests(Host host) => this.host = host;

        // N12: the calibration wizard's model (its WPF window cannot load under Mono) is handed the accelerometer
        // channel of each captured block by the plug-in, lying on its side and then upright; the calibration is
        // the difference of the two mean levels over twelve.
        [Fact]
        public void N12_TheCalibrationOfAMadeAccelerometerSignal()
        {
            var plugIn = host.OpenPlugIn();
            // Reads a private field of the plug-in by name. A renamed field makes GetField return
            // null, so this throws.
            object Field(string name) => typeof(VibrationAnalyser).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);
            var settings = (VibrationSettings)Field("vibrationSettings");
            var update = typeof(VibrationAnalyser).GetMethod("UpdateVibrationQualities", BindingFlags.NonPublic | BindingFlags.Instance);

            // The wizard is built and every block is handed over on the window's thread, as the
            // plug-in itself would do it.
            double calibration = host.Ui(() =>
            {
                var wizard = new CalibrationWizardViewModel(settings, (CaptureController)Field("captureController"));
                typeof(VibrationAnalyser).GetField("calibrationWizard", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugIn, wizard);
                int channel = (int)settings.ChannelsConfiguration.GetChannelIndexFromChannelTag(wizard.Channel);
                void Capture(double level)
                {
                    // one block: a 50 Hz vibration of 3 units about the level the sensor's position gives, whole periods
                    var samples = new float[1000];
                    for (int i = 0; i < samples.Length; i++)
                    {
                        // A step of 1/10000 s gives 200 samples per 50 Hz period, so the 1000
                        // samples hold exactly 5 periods. The sine then averages to zero and the
                        // block's mean is `level`.
                        samples[i] = (float)(level + 3 * Math.Sin(2 * Math.PI * 50 * i / 10000.0));
                    }

                    // Sized channel + 1 so the wizard's channel index is in range. Only that
                    // channel is given a signal.
                    var blocks = new SparseArray<Signal>(null, channel + 1);
                    blocks[channel] = new SignalF(samples);
                    // The same block is handed over 21 times (0 to 20 inclusive) before the step
                    // is checked for completion.
                    for (int block = 0; block <= 20; block++)
                    {
                        update.Invoke(plugIn, new object[] { blocks });
                    }
                }

                wizard.StartCommand.Execute(null);
                Capture(20);
                Assert.True(wizard.IsStepComplete);
                wizard.NextCommand.Execute(null);
                wizard.StartCommand.Execute(null);
                Capture(140);
                Assert.True(wizard.IsCalibrationComplete);
                wizard.NextCommand.Execute(null);
                // The plug-in is shared by all tests in the collection, so the wizard is detached
                // before they feed it their own blocks.
                typeof(VibrationAnalyser).GetField("calibrationWizard", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugIn, null);
                double value = settings.NvhHardwareConfiguration.NvhBoxConfigurations[0].CalibrationValue;
                settings.NvhHardwareConfiguration.ClearCalibrationValues(); // the other tests keep the sensor's default
                return value;
            });

            // (140 - 20) / 12 = 10, compared to 4 decimal places.
            Assert.Equal((140 - 20) / 12.0, calibration, 4);
        }
    }
}
