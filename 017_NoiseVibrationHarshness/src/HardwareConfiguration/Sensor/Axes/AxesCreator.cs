using System.Collections.Immutable;
using System.Linq;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using Velbebex.Devices;
using MelnoZa.Common;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes
{
    public class AxesCreator
    {
        private NvhBoxMode nvhMode;
        private IConverter converter;

        public AxesCreator(NvhBoxMode nvhMode, IConverter converter)
        {
            this.nvhMode = nvhMode;
            this.converter = converter;
        }

        /// <summary>
        /// The X, Y and Z enabled states for <paramref name="sensorInput"/> on <paramref name="interface"/>:
        /// all three when the box is in a three-axis or triaxial mode, the sensor has three axes and the
        /// interface more than one output (and, for three scope channels, the converter has them); otherwise Y alone.
        /// </summary>
        public ImmutableArray<bool> CreateAxes(Interface @interface, SensorInput sensorInput)
        {
            // A null converter does not limit three-axis mode; only a present converter must
            // report at least three channels.
            bool multiAxis = nvhMode switch
            {
                NvhBoxMode.ThreeAxis => SensorInterface.IsThreeAxisAvailable(@interface, sensorInput)
                                        && (converter is null || converter.ChannelCount() >= 3),
                NvhBoxMode.TriAxial => SensorInterface.IsTriaxialAvailable(@interface, sensorInput),
                _ => false,
            };

            // Any mode other than these two, or a failed check, falls back to Y alone.
            return multiAxis ? [true, true, true] : [false, true, false];
        }
    }
}
