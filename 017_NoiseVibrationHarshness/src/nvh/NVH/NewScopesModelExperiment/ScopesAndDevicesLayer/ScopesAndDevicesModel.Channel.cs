/*
 * Defines the concrete channel kinds built on ChannelBase. An unassigned channel has an index
 * capped by a driver maximum, shows an empty display name and exposes no ranges. Indexed channels
 * require an index of at least ChannelIndex1. A named channel wraps an unassigned channel and
 * builds its display name from the wrapped channel's name, the owner index and its own descriptor.
 */
using MelnoZa.Common;

using NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

internal sealed class UnassignedChannel : ChannelBase
{
	private int channelIndex;

	public override string DisplayName => string.Empty;

	public override ScopeChannelIndex ChannelIndex
	{
		get => (ScopeChannelIndex)channelIndex;
		// The comparison is done on int values, so any index above
		// MaximumUsbDriverScopeChannelIndex throws ArgumentException and the maximum itself is
		// accepted.
		init => channelIndex =
								(int)value > (int)VelbebexConstants.MaximumUsbDriverScopeChannelIndex ?
									throw new ArgumentException($"{nameof(ChannelIndex)} must be below {(int)VelbebexConstants.MaximumUsbDriverScopeChannelIndex + 1}.") : (int)value;
	}

	public IReadOnlyCollection<ChannelRange> GetChannelRanges() => channelRangesSupportedByDevice;

	/// <summary>
	/// Set to the empty array here, and no member of this class assigns it.
	/// </summary>
	private readonly IReadOnlyCollection<ChannelRange> channelRangesSupportedByDevice = Array.Empty<ChannelRange>();
}

internal abstract class IndexedChannelBase : ChannelBase
{
	private int channelIndex;

	public override ScopeChannelIndex ChannelIndex
	{
		get => (ScopeChannelIndex)channelIndex;
		// Any value below ChannelIndex1 throws, so ChannelIndex1 is the lowest accepted index.
		init => channelIndex =
								value < ScopeChannelIndex.ChannelIndex1 ?
									throw new ArgumentException($"{nameof(ChannelIndex)} must be from {(int)ScopeChannelIndex.ChannelIndex1}") : (int)value;
	}
}

internal sealed class NamedChannel : IndexedChannelBase
{
	private UnassignedChannel channel;

	public UnassignedChannel GetChannel() => channel;
	public void SetChannel(UnassignedChannel value) => channel = value;

	public override string DisplayName
	{
		get
		{
			// The count comes from this channel's owner, while the second format uses the wrapped
			// channel's owner index. The descriptor is shown plus one. For example, descriptor 0
			// with a single channel gives "Name:1", and with owner index 2 and several channels it
			// gives "2:1:Name".
			if (GetOwner().GetChannels().Count is 1)
				return $"{GetChannel().GetName()}:{1 + (int)GetDescriptor()}";
			else
				return $"{GetChannel().GetOwner().GetIndex()}:{1 + (int)GetDescriptor()}:{GetChannel().GetName()}";
		}
	}
}
