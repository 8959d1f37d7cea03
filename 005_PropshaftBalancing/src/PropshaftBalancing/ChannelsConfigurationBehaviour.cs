/*
 * Parses a comma-separated channel layout into one ChannelTags per entry and keeps the converter
 * it was built with. MatchesChannelCount compares a tag set's Count with the converter's channel
 * count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MelnoZa.Common;
using Velbebex.Devices;

internal sealed partial class ChannelsConfigurationBehaviour : IChannelsConfigurationBehaviour
{
    private readonly List<ChannelTags> channelTags;
    private IConverter converter;

    public ChannelsConfigurationBehaviour(string channels, IConverter converter)
    {
        channelTags = new List<ChannelTags>();
        Converter = converter;
        // Uppercasing with the invariant culture gives the same tags on every locale.
        // StringSplitOptions.None keeps empty entries, so "SV,,X" yields three parts, the middle
        // one empty.
        string[] parts = channels.ToUpper(CultureInfo.InvariantCulture).Split(',', StringSplitOptions.None);
        for (int i = 0; i < parts.Length; i++)
        {
            ChannelTags tags = new ChannelTags(parts[i]);
            channelTags.Add(tags);
        }
    }

    public IConverter Converter
    {
        get { return converter; }
        private set { converter = value; }
    }

    private bool MatchesChannelCount(ChannelTags tags)
    {
        return ConverterExtensions.ChannelCount(Converter) == tags.Count;
    }
}
