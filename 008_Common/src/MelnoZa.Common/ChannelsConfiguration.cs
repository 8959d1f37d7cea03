namespace MelnoZa.Common
{
    using System;

    using Velbebex.Collections;
    using Velbebex.Devices;
    using Velbebex.Interfaces;

    /// <summary>
    /// Represents available scope channels.
    /// </summary>
    public class ChannelsConfiguration<T>
        where T : IChannelsConfigurationBehaviour
    {
        /// <summary>
        /// Represents available scope channels.
        /// </summary>
        public ChannelsConfiguration(T configurationBehavior)
        {
            ConfigurationBehaviour = configurationBehavior;
        }

        /// <summary>
        /// Gets object, exposing configuration behavior.
        /// </summary>
        public T ConfigurationBehaviour { get; private set; }

        /// <summary>
        /// Gets a channel object that represents a specified physical scope channel. If chosen channel doesn't exist, it returns null. 
        /// </summary>
        public IChannel GetPhysicalChannel(ChannelTag physicalChannelTag)
        {
            IChannel returnChannel = null;

            var channelNumber = GetChannelIndexFromChannelTag(physicalChannelTag);

            var behaviour = ConfigurationBehaviour;

            // A negative index means the tag is not among the available channels, so null is
            // returned.
            if ((int)channelNumber >= 0)
            {
                var lstChannels = behaviour.Converter.Channels();

                // A tag can be available yet lie beyond the channel list; that case also returns
                // null.
                if ((int)channelNumber < lstChannels.Count)
                {
                    // Physical scope channels are guaranteed to be those that come first in the Channels collection, 
                    // and to have their logical indexes from 0 written in increasing order.
                    returnChannel = lstChannels[(int)channelNumber];
                }
            }

            return returnChannel;
        }

        /// <summary>
        /// Gets the channel number from a specified scope channel.
        /// </summary>
        /// <param name="channelTag">Scope channel as a ChannelTag instance.</param>
        /// <returns></returns>
        public ScopeChannelIndex GetChannelIndexFromChannelTag(ChannelTag channelTag)
        {
            var availableChannelTags = GetAvailableChannelsAsChannelTags();
            // -1 stands both for "no tag list" and for "tag not in list", so callers cannot tell
            // them apart.
            return availableChannelTags is null ? (ScopeChannelIndex)(-1) : (ScopeChannelIndex)availableChannelTags.IndexOf(channelTag);
        }
        
        /// <summary>
        /// Returns the scope channel index for a given ChannelTagNumber. 
        /// </summary>
        public ScopeChannelIndex GetChannelIndexFromChannelNumber(ChannelTagNumber channelNumber)
        {
            // The number is turned into a tag first, so the result is its position among available
            // tags, not the number itself.
            return GetChannelIndexFromChannelTag(ChannelTag.FromInt32(channelNumber));
        }

        public ScopeChannelIndex GetStrobeChannelChannelIndex()
        {
            return GetChannelIndexFromChannelTag(ChannelTag.StrobeTag);
        }

        /// <summary>
        /// Returns a channel letter suitable for use in display, and not for serialization, lookups or filenames.
        /// </summary>
        public char GetChannelLetterForDisplay(ChannelTag channelTag)
        {
            var channelIndex = GetChannelIndexFromChannelTag(channelTag);
            return ChannelIndexesNamesAndNumbers.GetChannelNameCharacter(channelIndex);
        }


        /// <summary>
        /// Returns a human-readable channel name suitable for use in reports, UI labels, and diagnostics.
        /// <br />Not suitable for serialization, deserialization, database lookups, filesystem paths, persistence keys, or any stable identity use.
        /// </summary>
        public string GetChannelNameForDisplay(ChannelTag channelTag)
        {
            var channelIndex = GetChannelIndexFromChannelTag(channelTag);

            // The virtual index is tried only when the tag is not among the available channels; if
            // that also fails, -1 goes to GetChannelName.
            if ((int)channelIndex < 0)
            {
                var virtualChannelIndex = ChannelIndexesNamesAndNumbers.GetVirtualChannelIndex(channelTag);
                if (virtualChannelIndex.HasValue)
                {
                    channelIndex = virtualChannelIndex.Value;
                }
            }

            return ChannelIndexesNamesAndNumbers.GetChannelName(channelIndex);
        }

        private ChannelTags GetAvailableChannelsAsChannelTags()
        {
            // Read fresh on every call, so lookups follow any change in the behaviour's
            // configuration.
            var compositeChannelConfiguration = ConfigurationBehaviour.GetCompositeChannelsConfiguration();

            return compositeChannelConfiguration;
        }
    }
}
