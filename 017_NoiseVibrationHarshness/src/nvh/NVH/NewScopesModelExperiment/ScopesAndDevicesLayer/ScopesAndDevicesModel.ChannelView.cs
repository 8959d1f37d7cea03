/*
 * Holds the state shared by every channel kind: the owning scope, descriptor, name, tag, active
 * flag, slot, coupling and selected range. Subclasses supply DisplayName and a validated
 * ChannelIndex. The header text depends on how many channels the owner holds.
 */
using MelnoZa.Common;

using Velbebex.Common.DalDefinitions;

using NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

internal abstract class ChannelBase
{
	private ScopeChannel owner;
	private ChannelDescriptor descriptor;
	private string name;
	private ChannelTag? tag;
	private bool active;
	private ScopeSlot slot;
	private Coupling coupling;
	private ChannelRange channelRange;

	public abstract string DisplayName { get; }
	public abstract ScopeChannelIndex ChannelIndex { get; init; }

	public ScopeChannel GetOwner() => owner;
	public void SetOwner(ScopeChannel value) => owner = value;

	public ChannelDescriptor GetDescriptor() => descriptor;
	public void SetDescriptor(ChannelDescriptor value) => descriptor = value;

	public string GetName() => name;
	public void SetName(string value) => name = value;

	/// <summary>
	/// Gets the text present in the displayed channel header.
	/// </summary>
	public string GetDisplayText()
	{
		// The owner and its channel collection must be set first, or this dereferences null.
		int count = GetOwner().GetChannels().Count;

		// When the owner holds a single channel, the header shows only the bare name.
		if (count is 1)
			return GetName();
		else
			return BuildDisplayText();
	}

	/// <summary>
	/// Name and owner index are joined with no separator. For example, name "A" with owner index 2
	/// gives "A2".
	/// </summary>
	public string BuildDisplayText() => $"{GetName()}{GetOwner().GetIndex()}";

	public ChannelTag? GetTag() => tag;
	public void SetTag(ChannelTag? value) => tag = value;

	public bool IsActive() => active;
	public void SetActive(bool value) => active = value;

	public ScopeSlot GetSlot() => slot;
	public void SetSlot(ScopeSlot value) => slot = value;

	public Coupling GetCoupling() => coupling;
	public void SetCoupling(Coupling value) => coupling = value;

	public ChannelRange GetChannelRange() => channelRange;
	public void SetChannelRange(ChannelRange value) => channelRange = value;
}
