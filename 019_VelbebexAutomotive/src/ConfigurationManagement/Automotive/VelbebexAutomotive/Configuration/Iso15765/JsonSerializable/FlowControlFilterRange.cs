using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable CAN bus filtering or flow control range.
/// </summary>
public class FlowControlFilterRange
{

	/// <summary>
	/// Serialized value of <see cref="CanIdSize" />.
	/// </summary>
	public required string CanIdSize { get; init; }

	/// <summary>
	/// Serialized configuration value of <see cref="AcceptedResponseAddresses" />.
	/// </summary>
	public required string AcceptedResponseAddresses { get; init; }

	/// <summary>
	/// Serialized configuration value of <see cref="FlowControlAddresses" />.
	/// </summary>
	public required string FlowControlAddresses { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public FlowControlFilterRange()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public FlowControlFilterRange(Velbebex.Automotive.Configuration.Iso15765.FlowControlFilterRange source)
	{
		// Unlike the address ranges below, the ID size is translated to its CanIdSizeNames name.
		CanIdSize = CanIdSizeNames.GetIdSizeName(source.CanIdSize);
		// The address ranges are assigned directly, without ConfigurationValueConversion, so the
		// serialized text is whatever the source holds.
		AcceptedResponseAddresses = source.AcceptedResponseAddresses;
		FlowControlAddresses = source.FlowControlAddresses;
	}

}
