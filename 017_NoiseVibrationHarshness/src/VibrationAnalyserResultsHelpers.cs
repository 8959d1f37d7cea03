/*
 * Maps a vibration result channel to its interface box index. It looks up the channel's tag number
 * under the current channels configuration behaviour, builds a fallback tag when none exists, and
 * asks that behaviour for the box index of the tag.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.AnalyserUnit;

public static class VibrationAnalyserResultsHelpers
{
    /// <summary>
    /// Converts the channel index of the vibration results to the index of the interface box in NvhHardwareConfiguration.NvhBoxConfigurations
    /// </summary>
    public static int ConvertVibrationResultsChannelIndexToBoxIndex(VibrationSettings vibrationSettings, ScopeChannelIndex vibrationResultsChannelIndex)
    {
        NvhChannelsConfigurationBehaviour behaviour = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour;

        var vibrationResultsChannelTagNumber = ChannelIndexesNamesAndNumbers.GetChannelTagNumber(vibrationResultsChannelIndex, behaviour);
        // With no tag number for this channel, one is built from the channel index; for example,
        // index 2 gives tag 3.
        if (vibrationResultsChannelTagNumber is null)
        {
            vibrationResultsChannelTagNumber = new ChannelTagNumber((int)vibrationResultsChannelIndex + 1); // convert to 1-based.
            // With the two-point ground vehicle axle setup, the fallback is always tag 1, so every
            // untagged channel resolves to the same box.
            if (vibrationSettings.NvhHardwareConfiguration.SensorSetup is NoiseVibrationHarshness.Settings.HardwareConfiguration.SensorSetup.TwoPointGroundVehicleAxle)
            {
                vibrationResultsChannelTagNumber = new ChannelTagNumber(1);
            }
        }

        return behaviour.GetNvhInterfaceBoxIndex((ChannelTagNumber)vibrationResultsChannelTagNumber);
    }
}
