using QuavoRix;
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    /// <summary>
    /// Marks a microphone input as legacy and holds its voltage range index.
    /// </summary>
    public class LegacyVoltageRangeSupport : LegacyVoltageRangeSupportBase
    {
        /// <summary>
        /// Constructor for when the microphone is legacy
        /// </summary>
        /// <param name="index">The voltage range index of the legacy microphone</param>
        public LegacyVoltageRangeSupport(int index)
        {
            // Every instance reports legacy mode and carries the index exactly as passed. The
            // index is not range-checked here.
            SetLegacyModeEnabled(true);
            SetLegacyIndex(index);
        }
    }
}
