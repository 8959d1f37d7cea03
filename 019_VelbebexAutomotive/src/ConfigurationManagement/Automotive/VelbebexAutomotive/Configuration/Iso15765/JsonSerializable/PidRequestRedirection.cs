using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Defines a <see cref="PidRequest" /> whose service number and PID
/// will be replaced if the new PID request is received.  The new
/// PID request can also use a custom broadcast address to send the request.
/// </summary>
public class PidRequestRedirection
{

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.PidRequestRedirection.StandardPidRequest" />.
	/// </summary>
	public required PidRequest StandardPidRequest { get; init; }

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.PidRequestRedirection.ActualTransmittedPidRequest" />.
	/// </summary>
	public required PidRequestWithBroadcastAddress ActualTransmittedPidRequest { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public PidRequestRedirection()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public PidRequestRedirection(
		Velbebex.Automotive.Configuration.Iso15765.PidRequestRedirection source)
	{
		// Both nested requests are rebuilt as serializable objects so the whole tree can be
		// written as JSON. A null request in the source throws.
		StandardPidRequest = new PidRequest(source.StandardPidRequest);

		// The transmitted request also carries its own broadcast address, which is converted
		// through CanAddress.
		ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress(
			source.ActualTransmittedPidRequest);
	}

}
