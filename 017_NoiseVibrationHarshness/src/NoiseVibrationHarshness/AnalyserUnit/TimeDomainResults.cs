/*
 * Wraps one channel's time-domain signal with its channel index; the list label is not stored but
 * rebuilt on each read by a single-channel name creator from the settings.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class TimeDomainResults : ITimeDomainResults
    {
        private NoiseVibrationHarshness.Settings.VibrationSettings vibrationSettings;
        private readonly ScopeChannelIndex channelIndex;

        public TimeDomainResults(
            ScopeChannelIndex channelIndex,
            Signal signal,
            VibrationSettings vibrationSettings)
        {
            this.vibrationSettings = vibrationSettings;
            this.channelIndex = channelIndex;
            // The signal is stored as given and never replaced, since Data has no setter.
            this.Data = signal;
        }

        /// <inheritdoc />
        public ScopeChannelIndex ChannelIndex => this.channelIndex;

        /// <inheritdoc />
        public string Label => new SingleChannelResultsNameCreator(this.vibrationSettings, this.ChannelIndex)
            .CreateListViewTitle();

        public Signal Data { get; }
    }
}
