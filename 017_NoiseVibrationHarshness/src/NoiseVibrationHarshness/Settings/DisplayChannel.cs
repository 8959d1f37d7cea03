/*
 * Builds the list of channels offered for display and saves and loads it as XML. Each entry holds
 * a channel number, an enabled flag and a display name looked up from the channel configuration. A
 * list is built either from the configuration's vibration channels, passing
 * AlwaysValidChannelValidator so that no channel is filtered out, or from saved DisplayChannel
 * elements. Both paths end in the private CreateDisplayChannel, which always reads the name from
 * the configuration. WriteAsXml saves only the number and the enabled flag, which are the two
 * values LoadFromXml reads back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;

namespace NoiseVibrationHarshness.Settings
{
    public class DisplayChannel
    {
        #region Constants

        private const string NODE_NAME_DISPLAY_CHANNEL = "DisplayChannel";
        private const string NODE_NAME_DISPLAY_CHANNEL_NO = "DisplayChannelNo";
        private const string NODE_NAME_DISPLAY_CHANNEL_ENABLED = "DisplayChannelEnabled";

        #endregion

        #region Member Variables

        private string m_channelNameForDisplay;
        private bool m_channelEnabled;
        private ChannelTagNumber m_channelNumber;

        #endregion

        #region Constructors
        /// <summary>
        /// The int is cast to ChannelTagNumber without any range check.
        /// </summary>
        public DisplayChannel(int channelNumber, string channelNameForDisplay, bool channelEnabled)
        {
            m_channelNameForDisplay = channelNameForDisplay;
            m_channelEnabled = channelEnabled;
            m_channelNumber = (ChannelTagNumber)channelNumber;
        }

        #endregion

        #region Properties

        public string ChannelNameForDisplay
        {
            get => m_channelNameForDisplay;
            private set => m_channelNameForDisplay = value;
        }

        public bool ChannelEnabled
        {
            get => m_channelEnabled;
            set => m_channelEnabled = value;
        }

        public ChannelTagNumber ChannelNumber
        {
            get => m_channelNumber;
            private set => m_channelNumber = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Entries built here take the default channelEnabled of true, so every configured
        /// vibration channel starts enabled.
        /// </summary>
        public static List<DisplayChannel> CreateDisplayChannelList(ChannelsConfiguration<NvhChannelsConfigurationBehaviour> channelsConfiguration)
        {
            // The lambda's argument is a ChannelTagNumber, so overload resolution picks the
            // private CreateDisplayChannel rather than the XmlNode overload.
            return channelsConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(AlwaysValidChannelValidator.Instance)
                                                               .Select(number => CreateDisplayChannel(number, channelsConfiguration))
                                                               .ToList();
        }

        public static List<DisplayChannel> LoadFromXml(XmlNode channelOptionsNode, ChannelsConfiguration<NvhChannelsConfigurationBehaviour> channelsConfiguration)
        {
            // Only child elements named DisplayChannel are selected, and each one becomes one
            // entry in document order. If there are no matches, or SelectNodes returns null, the
            // result is an empty list.
            XmlNodeList displayChannelsNodes = channelOptionsNode.SelectNodes(NODE_NAME_DISPLAY_CHANNEL);
            List<DisplayChannel> displayChannels = new List<DisplayChannel>();
            if (displayChannelsNodes != null)
            {
                for (int i = 0; i < displayChannelsNodes.Count; i++)
                {
                    DisplayChannel channel = CreateDisplayChannel(displayChannelsNodes[i], channelsConfiguration);
                    displayChannels.Add(channel);
                }
            }

            return displayChannels;
        }

        public static DisplayChannel CreateDisplayChannel(XmlNode node, ChannelsConfiguration<NvhChannelsConfigurationBehaviour> configuration)
        {
            // ReadElement is given -1 as the fallback for the number and false as the fallback for
            // the enabled flag. A saved element without a usable flag therefore loads as disabled.
            ChannelTagNumber channelNo = (ChannelTagNumber)node.ReadElement(NODE_NAME_DISPLAY_CHANNEL_NO, -1);
            bool channelEnabled = node.ReadElement(NODE_NAME_DISPLAY_CHANNEL_ENABLED, false);

            return CreateDisplayChannel(channelNo, configuration, channelEnabled);
        }

        public void WriteAsXml(XmlWriter writer)
        {
            writer.WriteStartElement(NODE_NAME_DISPLAY_CHANNEL);
            // The display name is not written, because loading rebuilds it from the current
            // configuration.
            writer.WriteElement(NODE_NAME_DISPLAY_CHANNEL_NO, ChannelNumber);
            writer.WriteElement(NODE_NAME_DISPLAY_CHANNEL_ENABLED, ChannelEnabled);
            writer.WriteEndElement();
        }

        private static DisplayChannel CreateDisplayChannel(ChannelTagNumber channelNo, ChannelsConfiguration<NvhChannelsConfigurationBehaviour> configuration, bool channelEnabled = true)
        {
            // The number is turned into a ChannelTag through its int value so that the
            // configuration can look up the current display name.
            ChannelTag channelTag = ChannelTag.FromInt32((int)channelNo);
            string displayName = configuration.GetChannelNameForDisplay(channelTag);

            return new DisplayChannel((int)channelNo, displayName, channelEnabled);
        }

        #endregion
    }
}
