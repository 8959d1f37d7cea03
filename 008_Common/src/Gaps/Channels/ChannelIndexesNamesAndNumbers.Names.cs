using System;

namespace MelnoZa.Common;

public static partial class ChannelIndexesNamesAndNumbers
{
	/// <summary>The name of a physical ("1") or virtual ("1a") channel.</summary>
	public static string GetChannelName(this ScopeChannelIndex channelIndex)
	{
		if (channelIndex.IsVirtualChannel())
			return channelIndex.GetVirtualChannelName();
		if (channelIndex.IsPhysicalChannel())
			return channelIndex.GetPhysicalChannelName();
		throw new ArgumentOutOfRangeException(nameof(channelIndex), "Invalid channel index.");
	}

	/// <summary>The channel index or tag number <paramref name="value"/> as a <typeparamref name="T"/> (a struct built from an int).</summary>
	internal static T As<T>(this int value) where T : struct
	{
		return (T)Activator.CreateInstance(typeof(T), value);
	}
}
