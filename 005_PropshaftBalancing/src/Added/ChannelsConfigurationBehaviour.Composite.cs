using System.Linq;
using MelnoZa.Common;

internal sealed partial class ChannelsConfigurationBehaviour
{
    /// <summary>The channel notation for the scope in use: the one with as many channels as it has (empty if none).</summary>
    public ChannelTags GetCompositeChannelsConfiguration()
    {
        return Converter is null ? ChannelTags.Empty : channelTags.FirstOrDefault(MatchesChannelCount) ?? ChannelTags.Empty;
    }
}
