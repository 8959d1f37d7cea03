/*
 * Holds an NVH box mode together with an interface name and a sensor name.
 */
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    /// <summary>
    /// Holds the combination of the mode, the interface and the sensor
    /// </summary>
    public class ModeInterfaceAndSensor
    {
        /// <summary>
        /// These fields are readonly and set only by the constructor, so an instance never changes
        /// once built; the names are stored as given, with no null or empty check.
        /// </summary>
        private readonly NvhBoxMode nvhBoxMode;
        private readonly string interfaceName;
        private readonly string sensorName;

        /// <summary>
        /// Constructor
        /// </summary>
        public ModeInterfaceAndSensor(NvhBoxMode nvhBoxMode, string interfaceName, string sensorName)
        {
            this.nvhBoxMode = nvhBoxMode;
            this.interfaceName = interfaceName;
            this.sensorName = sensorName;
        }

        public NvhBoxMode NvhBoxMode => nvhBoxMode;

        public string InterfaceName => interfaceName;

        public string SensorName => sensorName;
    }
}
