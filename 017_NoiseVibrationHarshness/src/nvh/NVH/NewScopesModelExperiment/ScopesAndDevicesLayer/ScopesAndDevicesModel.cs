/// <summary>
/// Base for every slot kind, holding the channel placed in it. EmptySlot and ConnectedProbeSlot add
/// no members.
/// </summary>
internal abstract class ScopeSlot
{
	private ChannelBase channel;

	public ChannelBase GetChannel() => channel;
	public void SetChannel(ChannelBase value) => channel = value;
}

internal sealed class EmptySlot : ScopeSlot;

internal abstract class ProbeSlot : ScopeSlot;
internal sealed class ConnectedProbeSlot : ProbeSlot;
