namespace MelnoZa.Common
{
	// Channel indexes the NVH plug-in (017) names: no channel, the first input by its short name, and the two
	// graph channels that stand beside the physical and virtual ones (the collective result and the reference).
	public readonly partial struct ScopeChannelIndex
	{
		public static readonly ScopeChannelIndex None = -1;
		public static readonly ScopeChannelIndex kA = 0;
		public static readonly ScopeChannelIndex Collective = (int)ChannelIndexesNamesAndNumbers.HighestValidVirtualChannelIndex + 1;
		public static readonly ScopeChannelIndex Reference = (int)ChannelIndexesNamesAndNumbers.HighestValidVirtualChannelIndex + 2;
	}
}
