/*
 * Builds result labels for one scope channel by asking the channel configuration behaviour for a
 * display name in single-axis mode, using the settings' display channels; the list view title and
 * tooltip header come from the same call and differ only in the final flag.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class SingleChannelResultsNameCreator : IResultsNameCreator
    {
        private VibrationSettings vibrationSettings;
        private ScopeChannelIndex channelIndex;

        public SingleChannelResultsNameCreator(
            VibrationSettings vibrationSettings,
            ScopeChannelIndex channelIndex)
        {
            this.vibrationSettings = vibrationSettings;
            this.channelIndex = channelIndex;
        }

        /// <summary>
        /// Evaluated on every call, so nothing is cached between title requests.
        /// </summary>
        public string CreateListViewTitle() =>
            this.vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelDisplayNameForResults(
                this.channelIndex,
                DisplayMode.SingleAxis,
                this.vibrationSettings.DisplayChannels,
                false);

        public string CreateTooltipHeader() =>
            this.vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelDisplayNameForResults(
                this.channelIndex,
                DisplayMode.SingleAxis,
                this.vibrationSettings.DisplayChannels,
                true);
    }
}
