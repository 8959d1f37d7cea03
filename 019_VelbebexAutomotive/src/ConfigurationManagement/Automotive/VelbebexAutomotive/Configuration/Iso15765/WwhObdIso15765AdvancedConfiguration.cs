using Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;
using System.Diagnostics.CodeAnalysis;
using serializable =
	Velbebex.Automotive.Configuration.Iso15765.JsonSerializable.WwhObdIso15765AdvancedConfiguration;

namespace Velbebex.Automotive.Configuration.Iso15765;

/// <summary>
/// The advanced ISO15765 configuration that has settings for using WWH-OBD to obtain OBD-II PID data.
/// </summary>
public class WwhObdIso15765AdvancedConfiguration : Iso15765ConfigurationBase
{

	/// <summary>
	/// Fixed text, shared by every instance of this configuration type.
	/// </summary>
	internal override string ProfileKey
		=> "Use WWH-OBD To Get PIDs";

	private List<FlowControlFilterRange> ecuDetectionRanges = [];

	public List<FlowControlFilterRange> EcuDetectionRanges { 
		get => ecuDetectionRanges;
		set => ecuDetectionRanges = value; }

	private List<WwhObdDataIdentifier> dataIdentifiers = [];

	public List<WwhObdDataIdentifier> DataIdentifiers { 
		get => dataIdentifiers;
		set => dataIdentifiers = value; }

	/// <summary>
	/// Gets an instance of <see cref="FlowControlFilterEnumerator" /> that can be used to enumerate
	/// through the list of <see cref="EcuDetectionRanges" />.
	/// </summary>
	public FlowControlFilterEnumerator EcuRangeFiltersEnumerator => new (EcuDetectionRanges);

	/// <inheritdoc />
	public WwhObdIso15765AdvancedConfiguration DeepClone()
	{

		// DefaultBroadcastAddress is cloned, so it must be non-null here. The remaining members
		// are set after the initializer.
		WwhObdIso15765AdvancedConfiguration newConfig = new WwhObdIso15765AdvancedConfiguration
		{
			Enabled = Enabled,
			Name = Name,
			CanIdSizeForConnection = CanIdSizeForConnection,
			UseForInternalCombustionEngines = UseForInternalCombustionEngines,
			UseForElectricVehicles = UseForElectricVehicles,
			DefaultBroadcastAddress = DefaultBroadcastAddress.DeepClone(),
			Comments = Comments
		};

		// A null BaudRates becomes an empty list in the clone.
		newConfig.BaudRates = BaudRates == null
			? []
			: [..BaudRates];

		// The ranges are copied into a new list without calling DeepClone. Each data identifier
		// below, by contrast, is cloned individually.
		newConfig.EcuDetectionRanges = [..EcuDetectionRanges];
		newConfig.MaximumEcuDetectionCount = MaximumEcuDetectionCount;
		newConfig.DataIdentifiers = [.. DataIdentifiers.Select(di => di.DeepClone())];

		return newConfig;

	}

	/// <summary>
	/// Default constructor.
	/// </summary>
	public WwhObdIso15765AdvancedConfiguration()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on a serialized object.
	/// </summary>
	[SetsRequiredMembers]
	public WwhObdIso15765AdvancedConfiguration(serializable source)
		:
		base(source)
	{
		// Both lists are rebuilt from the serialized form, in source order.
		EcuDetectionRanges = [];

		foreach (Velbebex.Automotive.Configuration.Iso15765.JsonSerializable.FlowControlFilterRange range in source.EcuDetectionRanges)
		{
			FlowControlFilterRange newRange = new(range);
			EcuDetectionRanges.Add(newRange);
		}

		DataIdentifiers = [];

		foreach (Velbebex.Automotive.Configuration.Iso15765.JsonSerializable.WwhObdDataIdentifier identifier in source.DataIdentifiers)
		{
			// Each identifier starts from its default constructor and then takes its properties
			// from the serialized object.
			WwhObdDataIdentifier newIdentifier = new();
			WwhObdDataIdentifier.SetPropertiesFromSerializableObject(identifier, newIdentifier);
			DataIdentifiers.Add(newIdentifier);
		}
	}

}
