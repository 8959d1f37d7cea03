using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using QuavoRix;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable WWH-OBD data identifier.
/// </summary>
public class WwhObdDataIdentifier
{
	/// <summary>
	/// Serialized value of <see cref="DataIdentifier" />.
	/// </summary>
	public int DataIdentifier { get; init; }

	/// <summary>
	/// Serialized value of <see cref="SendToFirstDidSupportingEcu" />.
	/// </summary>
	public bool SendToFirstDidSupportingEcu { get; init; }

	/// <summary>
	/// Serialized value of <see cref="SendToAllDidSupportingEcus" />.
	/// </summary>
	public bool SendToAllDidSupportingEcus { get; init; }

	/// <summary>
	/// Serialized value of <see cref="WwhObdDataIdentifier.Type" />.
	/// </summary>
	public required string Type { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public WwhObdDataIdentifier()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public WwhObdDataIdentifier(
		Velbebex.Automotive.Configuration.Iso15765.WwhObdDataIdentifier source)
	{
		DataIdentifier = source.DataIdentifier;
		SendToFirstDidSupportingEcu = source.SendToFirstDidSupportingEcu;
		SendToAllDidSupportingEcus = source.SendToAllDidSupportingEcus;

		// The type is written as fixed text equal to each enum member name, so renaming a member
		// does not change the JSON. A member with no case here throws
		// InternalImplementationException, so each new WwhObdDidType value needs its own case.
		Type = source.Type switch
		{
			WwhObdDidType.Unknown => "Unknown",
			WwhObdDidType.Custom => "Custom",
			WwhObdDidType.Vin => "Vin",
			WwhObdDidType.RoadSpeed => "RoadSpeed",
			WwhObdDidType.EngineSpeed => "EngineSpeed",
			_ => throw new InternalImplementationException("Unreachable code"),
		};
	}
}
