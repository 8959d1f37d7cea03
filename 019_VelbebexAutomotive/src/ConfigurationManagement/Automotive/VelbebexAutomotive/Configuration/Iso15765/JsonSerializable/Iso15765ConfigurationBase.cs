using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// Serializable base class to derive ISO15765 configuration from.
/// </summary>
public class Iso15765ConfigurationBase
{

	/// <summary>
	/// Serialized value of <see cref="Iso15765ConfigurationBase.Enabled" />.
	/// </summary>
	public bool Enabled { get; init; }

	/// <summary>
	/// Serialized value of <see cref="Iso15765ConfigurationBase.Name" />.
	/// </summary>
	public required string Name { get; init; }

	/// <summary>
	/// Starts empty so that a JSON document without BaudRates deserializes to an empty list rather
	/// than null.
	/// </summary>
	private List<uint> baudRates = [];

	/// <summary>
	/// Serialized value of <see cref="Iso15765ConfigurationBase.BaudRates" />.
	/// </summary>
	public List<uint> BaudRates { 
		get => baudRates;
		init => baudRates = value; }

	/// <summary>
	/// Serialized value of <see cref="Iso15765ConfigurationBase.CanIdSizeForConnection" />.
	/// </summary>
	public required string CanIdSizeForConnection { get; init; }

	/// <summary>
	/// Serialized configuration value of <see cref="Iso15765ConfigurationBase.UseForInternalCombustionEngines" />.
	/// </summary>
	public bool UseForInternalCombustionEngines { get; init; }

	/// <summary>
	/// Serialized configuration value of <see cref="Iso15765ConfigurationBase.UseForElectricVehicles" />.
	/// </summary>
	public bool UseForElectricVehicles { get; init; }

	/// <summary>
	/// Serialized value of <see cref="Iso15765ConfigurationBase.DefaultBroadcastAddress" />.
	/// </summary>
	public required CanAddress DefaultBroadcastAddress { get; init; }

	/// <summary>
	/// Serialized value of <see cref="Iso15765ConfigurationBase.MaximumEcuDetectionCount" />.
	/// </summary>
	public int MaximumEcuDetectionCount { get; init; }

	/// <summary>
	/// Serialized value of <see cref="Iso15765ConfigurationBase.Comments" />.
	/// </summary>
	public required string Comments { get; init; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public Iso15765ConfigurationBase()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public Iso15765ConfigurationBase(
		Velbebex.Automotive.Configuration.Iso15765.Iso15765ConfigurationBase source)
	{
		Enabled = source.Enabled;
		Name = source.Name;

		// A null source list becomes an empty list. Otherwise the rates are copied into a new
		// list, so later edits to either list leave the other unchanged.
		BaudRates = source.BaudRates == null
			? []
			: [..source.BaudRates];

		// Stored as its CanIdSizeNames name, the same way CanAddress and the filters store their
		// sizes.
		CanIdSizeForConnection = CanIdSizeNames.GetIdSizeName(source.CanIdSizeForConnection);
		UseForInternalCombustionEngines = source.UseForInternalCombustionEngines;
		UseForElectricVehicles = source.UseForElectricVehicles;
		// Rebuilt as a serializable CanAddress. The source must have a non-null
		// DefaultBroadcastAddress, or this constructor throws.
		DefaultBroadcastAddress = new CanAddress(source.DefaultBroadcastAddress);

		MaximumEcuDetectionCount = source
			.MaximumEcuDetectionCount;

		Comments = source.Comments;
	}
}
