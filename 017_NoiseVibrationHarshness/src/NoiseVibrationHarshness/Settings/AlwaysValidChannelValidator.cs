using MelnoZa.Common;
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Settings
{
    /// <summary>
    /// AlwaysValidChannelValidator is used to allow all channel configuration selections in the channel selection GUI screen.
    /// Normally, the channel selection GUI screen allows selection of the scope or converter channels.
    /// However, this behaviours supports allowing all Nvh channels in the configuration to be selected.
    /// </summary>
    public class AlwaysValidChannelValidator : IChannelValidator
    {
        /// <summary>
        /// Private so Instance is the only object; it holds no state, so one shared copy serves
        /// every caller.
        /// </summary>
        private AlwaysValidChannelValidator()
        {
            // Hide constructor
        }
        
        /// <summary>
        /// CreateDisplayChannelList passes this so every configured vibration channel is listed.
        /// </summary>
        public static AlwaysValidChannelValidator Instance { get; } = new AlwaysValidChannelValidator();

        public bool IsValidChannel(ChannelTag channelTag)
        {
            return true; // Accept all channels, for Nvh we want to allow selecting configuration channels
        }
    }
}
