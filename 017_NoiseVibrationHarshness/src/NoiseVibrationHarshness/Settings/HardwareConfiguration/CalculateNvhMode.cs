using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    public static class CalculateNvhMode
    {
        /// <summary>
        /// Speed mode is chosen only for interfaces without three-axis support: on every box for
        /// BothModes, on box 0 alone for SingleMode. Every other case stays in vibration mode.
        /// </summary>
        public static NvhBoxMode GetNvhMode(int nvhBoxIndex, SensorSetup aSensorSetup, Interface aInterface, SensorInput aSensorInput)
        {
            var mode = NvhBoxMode.VibrationMode;

            //Three axis interfaces don't have 'Speed' modes
            if (!SensorInterface.IsThreeAxisAvailable(aInterface, aSensorInput))
            {
                //This is applicable to it is a 'One Axis' interface
                if (aSensorSetup == SensorSetup.BothModes ||
                    (aSensorSetup == SensorSetup.SingleMode && nvhBoxIndex == 0))
                    mode = NvhBoxMode.SpeedMode;
            }

            return mode;
        }
    }
}
