using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable CAN bus address.
/// </summary>
public class CanAddress
{
	/// <summary>
	/// Serialized size of a CAN message ID.
	/// </summary>
	public required string IdSize { get; init; }

	/// <summary>
	/// Serialized address.
	/// </summary>
	public required string Address { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public CanAddress()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public CanAddress(Velbebex.Automotive.Configuration.Iso15765.CanAddress source)
	{
		// SetsRequiredMembers lets callers skip an initializer, so this constructor must set both
		// required members. A null source throws on the first access.
		IdSize = CanIdSizeNames.GetIdSizeName(source.IdSize);
		Address = ConfigurationValueConversion.ToDisplayString(source.Address);
	}
}
