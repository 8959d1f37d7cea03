using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable <see cref="PidRequest" /> that can also define a
/// custom broadcast address.
/// </summary>
public class PidRequestWithBroadcastAddress
	:
	PidRequest
{
	/// <summary>
	/// Serialized value of <see cref="BroadcastAddress" />.
	/// </summary>
	public required CanAddress BroadcastAddress { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public PidRequestWithBroadcastAddress()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public PidRequestWithBroadcastAddress(
		Velbebex.Automotive.Configuration.Iso15765.PidRequestWithBroadcastAddress source)
		: base(source)
	{
		// The base constructor sets ServiceNumber and Pid. Adding the address here means every
		// required member is set, as SetsRequiredMembers declares.
		BroadcastAddress = new CanAddress(source.BroadcastAddress);
	}

}
