using System;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Settings
{
    /// <summary>
    /// ChannelExistsValidator is used to ensure that a given channel exists in a
    /// given scope configuration.
    /// </summary>
    public class ChannelExistsValidator : IChannelValidator
    {
        #region Member Variables

        private VibrationSettings m_vibrationSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelExistsValidator"/> class.
        /// </summary>
        /// <param name="vibrationSettings">The vibration settings.</param>
        public ChannelExistsValidator(VibrationSettings vibrationSettings)
        {
            m_vibrationSettings = vibrationSettings;
        }

        #endregion

        #region Properties

        private VibrationSettings VibrationSettings
        {
            get => m_vibrationSettings;
            set => m_vibrationSettings = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the channel number exists in the scope.
        /// </summary>
        /// <param name="channelTag">The channel number.</param>
        /// <returns>
        /// 	<c>true</c> if the channel exists; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValidChannel(ChannelTag channelTag)
        {
            // A negative index fails the range check below, as does any index at or past the
            // converter's channel count.
            ScopeChannelIndex scopeChannelIndex = VibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(channelTag);
            // With no converter every channel is invalid. The null check runs first so
            // ChannelCount is never called on null. Example: with 4 converter channels, only
            // indices 0 to 3 pass.
            return VibrationSettings.Converter != null &&
                   (int)scopeChannelIndex >= 0 &&
                   (int)scopeChannelIndex < VibrationSettings.Converter.ChannelCount();
        }

        #endregion
    }
}
