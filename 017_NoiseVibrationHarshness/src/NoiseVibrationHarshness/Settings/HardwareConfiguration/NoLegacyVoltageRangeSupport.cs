namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    public class NoLegacyVoltageRangeSupport :  LegacyVoltageRangeSupportBase
    {
        /// <summary>
        /// Constructor for when the microphone is NOT legacy
        /// </summary>
        public NoLegacyVoltageRangeSupport()
        {
            // The legacy index keeps its default of 0.
            SetLegacyModeEnabled(false);
        }
    }
}
