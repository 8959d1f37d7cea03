/*
 * Stores a legacy-microphone flag and a voltage range index, which derived types set in their
 * constructors and which code in the same assembly reads back through the getters; the index stays
 * zero unless it is set.
 */
namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    public abstract class LegacyVoltageRangeSupportBase
    {
        private bool isLegacyMicrophone;
        private int microphoneVoltageRangeIndex;

        protected LegacyVoltageRangeSupportBase()
        {
        }

        internal bool IsLegacyModeEnabled()
        {
            return isLegacyMicrophone;
        }

        internal void SetLegacyModeEnabled(bool value)
        {
            isLegacyMicrophone = value;
        }

        internal int GetLegacyIndex()
        {
            return microphoneVoltageRangeIndex;
        }

        internal void SetLegacyIndex(int value)
        {
            microphoneVoltageRangeIndex = value;
        }
    }
}
