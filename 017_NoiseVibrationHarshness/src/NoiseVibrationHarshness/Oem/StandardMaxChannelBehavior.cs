/*
 * Gives channel limits for converters where the tach may share channels. Three-plus-one follows
 * the converter's capability, and the tach is never reported as separate.
 */
using MelnoZa.Common;
using Velbebex.Devices;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.Oem
{
    public class StandardMaxChannelBehavior : IMaxChannelBehavior
    {
        private readonly IConverter oConverter;
        private readonly TachInputType oTachInputType;

        public StandardMaxChannelBehavior(IConverter converter, TachInputType tachInputType)
        {
            oConverter = converter;
            oTachInputType = tachInputType;
        }

        public bool SupportThreePlusOne => oConverter.HasThreeChannelsOrMore;
        public bool IsTachChannelSeparate => false;

        public int GetMaximumNumberOfAvailableChannels()
        {
            var channels = oConverter.ChannelCount();
            // Only a separate tach input takes a channel away, so 4 channels become 3.
            if (oTachInputType == TachInputType.Separate)
            {
                channels -= 1;
            }

            return channels;
        }
    }
}
