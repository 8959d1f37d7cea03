using System.Linq;
using System.Reflection;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class OrderTests
    {
        private readonly Host host;

        public OrderTests(Host host) => this.host = host;

        // N4: the plug-in's orders of a made powertrain (front-wheel drive, final drive 4, second gear 2:1) at
        // 3000 rpm: the engine's second order at 100 Hz, the driven wheel's first order at 3000 / (4 x 2) / 60 Hz.
        [Fact]
        public void N04_OrderFrequenciesOfAMadePowertrain()
        {
            var plugIn = host.OpenPlugIn();
            var (engine, wheel) = host.Ui(() =>
            {
                var powertrain = (IPowertrain)typeof(VibrationAnalyser).GetField("_powertrain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);
                var controller = (VibrationController)typeof(VibrationAnalyser).GetMethod("GetVibrationController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
                powertrain.Engine.Position = EnginePosition.Front;
                powertrain.Transmission.DriveType = TransmissionDriveType.FrontWheelDrive;
                powertrain.Transmission.FinalDriveRatio1to4 = 4;
                // The list is cleared so that gear 2 is the 2.0 ratio, which the expected wheel
                // frequency divides by.
                powertrain.Transmission.GearRatios.Clear();
                foreach (double ratio in new[] { 3.5, 2.0, 1.4, 1.0 })
                {
                    powertrain.Transmission.GearRatios.Add(ratio);
                }

                var all = controller.AllVibrations();
                // Both are taken at 3000 rpm in gear 2; the results are per minute.
                return (all.First(v => v.GetType().Name.StartsWith("Engine") && v.Order == 2).Calculate(3000, 0, 2),
                        all.OfType<WheelVibration>().First(v => v.Order == 1).Calculate(3000, 0, 2));
            });

            // 3000 rpm times order 2 is 6000 per minute, which divided by 60 gives 100 Hz.
            Assert.Equal(100, engine / 60, 6);
            // 3000 / (4 x 2) is 375 rpm at the wheel, or 6.25 Hz.
            Assert.Equal(3000.0 / (4 * 2) / 60, wheel / 60, 6);
        }

        // N4: a four-stroke engine fires half its cylinders each turn: the plug-in enables the engine order of a
        // 4-cylinder engine's firing (the second) besides the first (cylinders / 6 gave no order)
        [Fact]
        public void N04_TheEnginesFiringOrderIsEnabled()
        {
            var plugIn = host.OpenPlugIn();
            var enabled = host.Ui(() =>
            {
                var powertrain = (IPowertrain)typeof(VibrationAnalyser).GetField("_powertrain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);
                var controller = (VibrationController)typeof(VibrationAnalyser).GetMethod("GetVibrationController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
                powertrain.Engine.CylinderCount = 4;
                // The enabled flags are recomputed from the engine only by this call, so it runs
                // after the cylinder count is set.
                typeof(VibrationAnalyser).GetMethod("UpdateVibrationEnabledStates", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
                return controller.AllVibrations().Where(v => v.GetType().Name == "EngineOrderVibration" && v.Enabled).Select(v => v.Order).ToArray();
            });

            // 4 cylinders / 2 firings per turn gives order 2.
            Assert.Contains(2f, enabled);
        }

        // N4: a custom vibration of a fixed frequency (100 Hz) lies at that frequency: the orders are reckoned per minute,
        // as the analysis reads them (divided by 60), and the fixed frequency was taken times 2 pi
        [Fact]
        public void N04_ACustomVibrationOfAFixedFrequencyLiesAtIt()
        {
            var plugIn = host.OpenPlugIn();
            var custom = host.Ui(() =>
            {
                var controller = (VibrationController)typeof(VibrationAnalyser).GetMethod("GetVibrationController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
                // The fixed frequency is 100 Hz, so the result is 6000 per minute whatever the
                // engine speed.
                return new CustomVibration(controller, null, 1, "Fixed", "F", 0, 100).Calculate(3000, 0, 2);
            });

            Assert.Equal(100, custom / 60, 6);
        }
    }
}
