using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable CAN message acceptance filter.  Accepted messages are received by a device.
/// </summary>
public class AcceptedMessagesFilter
{

	/// <summary>
	/// Serialized value of <see cref="CanIdSize" />.
	/// </summary>
	public required string IdSize { get; init; }

	/// <summary>
	/// Serialized configuration value of <see cref="ShortFilter.AcceptedResponseAddress" />.
	/// </summary>
	public required string AcceptedResponseAddress { get; init; }

	/// <summary>
	/// Serialized configuration value of <see cref="ShortFilter.FlowControlAddress" />.
	/// </summary>
	public required string FlowControlAddress { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public AcceptedMessagesFilter()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public AcceptedMessagesFilter(Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter source)
	{
		// The ID size is stored as the name CanIdSizeNames returns for it, not as the runtime
		// value.
		IdSize = CanIdSizeNames.GetIdSizeName(source.IdSize);
		// Both addresses pass through ToDisplayString, so the JSON holds their display text.
		// FlowControlFilterRange copies its address strings without this conversion.
		AcceptedResponseAddress = ConfigurationValueConversion.ToDisplayString(source.AcceptedResponseAddress);
		FlowControlAddress = ConfigurationValueConversion.ToDisplayString(source.FlowControlAddress);
	}

}
