/*
 * Gives channel limits for a converter whose tach always uses its own channel, so one channel is
 * reserved (4 become 3) and three-plus-one is off.
 */
using MelnoZa.Common;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Oem
{
    public class BratatraMaxChannelBehavior : IMaxChannelBehavior
    {
        private readonly IConverter oConverter;
        public BratatraMaxChannelBehavior(IConverter converter)
        {
            oConverter = converter;
        }

        public bool SupportThreePlusOne => false;
        public bool IsTachChannelSeparate => true;

        public int GetMaximumNumberOfAvailableChannels() => oConverter.ChannelCount() - 1;

    }
}
