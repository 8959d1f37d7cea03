using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable <see cref="PidRequest" /> for confirming a connection to a vehicle
/// by sending an additional OBD-II PID request.
/// </summary>
public class CustomConnectionConfirmationPidRequest :
	PidRequestWithBroadcastAddress
{

	/// <summary>
	/// Serialized value of <see cref="Enabled" />
	/// </summary>
	public bool Enabled { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public CustomConnectionConfirmationPidRequest()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public CustomConnectionConfirmationPidRequest(
		Velbebex.Automotive.Configuration.Iso15765.CustomConnectionConfirmationPidRequest source)
		: base(source)
	{
		// The base constructor has already filled ServiceNumber, Pid and BroadcastAddress from the
		// same source, so only the flag belonging to this type remains.
		Enabled = source.Enabled;
	}
}
