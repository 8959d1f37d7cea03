using Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

/// <summary>
/// An advanced ISO15765 configuration that uses the default OBD-II behavior.
/// </summary>
public class Iso15765AdvancedConfiguration : Iso15765ConfigurationBase
{

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.Iso15765AdvancedConfiguration.ConfirmVehicleConnectionByCheckingService01PidSupport" />.
	/// </summary>
	public bool ConfirmVehicleConnectionByCheckingService01PidSupport { get; init; }

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.Iso15765AdvancedConfiguration.OtherRequestsToConfirmVehicleConnection" />.
	/// </summary>
	public List<CustomConnectionConfirmationPidRequest>
		OtherRequestsToConfirmVehicleConnection
	{
		get => otherRequestsToConfirmVehicleConnection;
		init => otherRequestsToConfirmVehicleConnection = value;
	}

	/// <summary>
	/// These field initializers give an empty list when the JSON omits the property, so readers can
	/// enumerate it without a null check.
	/// </summary>
	private List<CustomConnectionConfirmationPidRequest>
		otherRequestsToConfirmVehicleConnection = [];

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.Iso15765AdvancedConfiguration.AcceptedMessages" />.
	/// </summary>
	public List<AcceptedMessagesFilter> AcceptedMessages
	{
		get => acceptedMessages;
		init => acceptedMessages = value;
	}

	private List<AcceptedMessagesFilter> acceptedMessages = [];

	/// <summary>
	/// Serialized value of
	/// <see cref="Velbebex.Automotive.Configuration.Iso15765.Iso15765AdvancedConfiguration.PidRedirections" />.
	/// </summary>
	public List<PidRequestRedirection> PidRedirections
	{
		get => pidRedirections;
		init => pidRedirections = value;
	}

	private List<PidRequestRedirection> pidRedirections = [];

	/// <summary>
	/// Default constructor.
	/// </summary>
	[JsonConstructor]
	public Iso15765AdvancedConfiguration()
	{
	}

	/// <summary>
	/// Constructor that initializes an object based on an existing object.
	/// </summary>
	/// <param name="source">The source to initialize from.</param>
	[SetsRequiredMembers]
	public Iso15765AdvancedConfiguration(
		Velbebex.Automotive.Configuration.Iso15765.Iso15765AdvancedConfiguration source)
		: base(source)
	{
		ConfirmVehicleConnectionByCheckingService01PidSupport =
			source.ConfirmVehicleConnectionByCheckingService01PidSupport;

		// Each list is replaced with a new empty one before filling, so none is shared with the
		// source. Elements are converted one by one, in source order.
		OtherRequestsToConfirmVehicleConnection = [];

		// A null source list throws here, so the source must provide all three lists.
		foreach (var pidFilter in
			source.OtherRequestsToConfirmVehicleConnection)
		{
			CustomConnectionConfirmationPidRequest newPidFilter = new(pidFilter);
			OtherRequestsToConfirmVehicleConnection.Add(newPidFilter);
		}

		AcceptedMessages = [];

		foreach (var messageFilter in source.AcceptedMessages)
		{
			AcceptedMessagesFilter newFilter = new(messageFilter);
			AcceptedMessages.Add(newFilter);
		}

		PidRedirections = [];

		foreach (var pidRedirection in source.PidRedirections)
		{
			PidRequestRedirection newRedirection = new(pidRedirection);
			PidRedirections.Add(newRedirection);
		}
	}

}
