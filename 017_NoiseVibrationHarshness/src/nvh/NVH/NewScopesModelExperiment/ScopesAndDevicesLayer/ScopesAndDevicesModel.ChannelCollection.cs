/*
 * Holds one scope's state in fields behind get/set pairs: its channel collection, an observed
 * source, device information and an index. Channel classes read the channel count and the index
 * from here to build their display text. Only code in this assembly can change the index.
 */
using Velbebex.Devices;

internal sealed class ScopeChannel
{
	private ScopeChannelCollection channels;
	private ReadOnlyObservedCollection source;
	private VelbebexDeviceInformation device;
	private int id;
	private readonly bool grouped;

	public ScopeChannelCollection GetChannels() => channels;
	public void SetChannels(ScopeChannelCollection value) => channels = value;

	public ReadOnlyObservedCollection GetSource() => source;
	public void SetSource(ReadOnlyObservedCollection value) => source = value;

	public VelbebexDeviceInformation GetDeviceInformation() => device;
	public void SetDeviceInformation(VelbebexDeviceInformation value) => device = value;

	public int GetIndex() => id;
	internal void SetIndex(int value) => id = value;

	public bool IsEnabled() => grouped;
}
