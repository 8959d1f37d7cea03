using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// The advanced ISO15765 configuration that has settings for using WWH-OBD to obtain OBD-II PID data.
/// </summary>
public class WwhObdIso15765AdvancedConfiguration
	:
	Iso15765ConfigurationBase
{

	/// <summary>
	/// Both lists start empty so that JSON omitting them deserializes to empty lists rather than
	/// null.
	/// </summary>
	private List<FlowControlFilterRange> ecuDetectionRanges = [];

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.WwhObdIso15765AdvancedConfiguration.EcuDetectionRanges" />.
	/// </summary>
	public List<FlowControlFilterRange> EcuDetectionRanges { 
		get => ecuDetectionRanges;
		init => ecuDetectionRanges = value; }


	private List<WwhObdDataIdentifier> dataIdentifiers = [];

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.WwhObdIso15765AdvancedConfiguration.DataIdentifiers" />.
	/// </summary>
	public List<WwhObdDataIdentifier> DataIdentifiers { 
		get => dataIdentifiers;
		init => dataIdentifiers = value; }

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public WwhObdIso15765AdvancedConfiguration()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public WwhObdIso15765AdvancedConfiguration(
		Velbebex.Automotive.Configuration.Iso15765.WwhObdIso15765AdvancedConfiguration source)
		: base(source)
	{
		// New lists are filled element by element through the serializable constructors, in source
		// order. Neither list is shared with the source.
		EcuDetectionRanges = [];

		foreach (var range in source.EcuDetectionRanges)
		{
			FlowControlFilterRange newRange = new(range);
			EcuDetectionRanges.Add(newRange);
		}

		DataIdentifiers = [];

		foreach (var identifier in source.DataIdentifiers)
		{
			WwhObdDataIdentifier newIdentifier = new(identifier);
			DataIdentifiers.Add(newIdentifier);
		}
	}

}
