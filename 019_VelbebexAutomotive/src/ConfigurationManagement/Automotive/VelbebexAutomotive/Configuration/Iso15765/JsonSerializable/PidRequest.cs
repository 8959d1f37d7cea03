using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable OBD-II PID request.
/// </summary>
public class PidRequest
{
	/// <summary>
	/// Serialized value of <see cref="ServiceNumber" />.
	/// </summary>
	public required string ServiceNumber { get; init; }

	/// <summary>
	/// Serialized value of <see cref="Pid" />.
	/// </summary>
	public required string Pid { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public PidRequest()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public PidRequest(
		Velbebex.Automotive.Configuration.Iso15765.PidRequest source)
	{
		// Both values go through ToDisplayString, so the JSON holds their display text. Derived
		// types rely on this constructor to set these two required members.
		ServiceNumber = ConfigurationValueConversion.ToDisplayString(source.ServiceNumber);
		Pid = ConfigurationValueConversion.ToDisplayString(source.Pid);
	}

}
