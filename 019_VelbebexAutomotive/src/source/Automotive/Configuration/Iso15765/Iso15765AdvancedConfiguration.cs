/*
 * Holds an ISO 15765 configuration profile that adds connection-confirmation requests,
 * accepted-message filters and PID redirections to the shared base settings. The JSON-serializable
 * constructor lets the base copy the common fields. It then rebuilds each list element by element
 * through each element type's conversion constructor. DeepClone copies the base and local values
 * into a new instance, but the depth of copying differs per list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.Configuration.Iso15765;

public class Iso15765AdvancedConfiguration : Iso15765ConfigurationBase
{
	/// <summary>
	/// Leaves every list at its empty initial value; callers using an object initializer must still
	/// set the required Name.
	/// </summary>
	public Iso15765AdvancedConfiguration()
	{
	}

	/// <summary>
	/// The base constructor sets the required Name, which is why this constructor may carry
	/// SetsRequiredMembers.
	/// </summary>
	[SetsRequiredMembers]
	public Iso15765AdvancedConfiguration(JsonSerializable.Iso15765AdvancedConfiguration source) : base(source)
	{
		ConfirmVehicleConnectionByCheckingService01PidSupport = source.ConfirmVehicleConnectionByCheckingService01PidSupport;
		// Capacity is preset from the source count, and each serialized item becomes a new runtime
		// object, so no list shares elements with the source.
		OtherRequestsToConfirmVehicleConnection = new List<CustomConnectionConfirmationPidRequest>(source.OtherRequestsToConfirmVehicleConnection.Count);
		foreach (var item in source.OtherRequestsToConfirmVehicleConnection)
		{
			OtherRequestsToConfirmVehicleConnection.Add(new CustomConnectionConfirmationPidRequest(item));
		}
		AcceptedMessages = new List<AcceptedMessagesFilter>(source.AcceptedMessages.Count);
		foreach (var acceptedMessage in source.AcceptedMessages)
		{
			AcceptedMessages.Add(new AcceptedMessagesFilter(acceptedMessage));
		}
		PidRedirections = new List<PidRequestRedirection>(source.PidRedirections.Count);
		foreach (var pidRedirection in source.PidRedirections)
		{
			PidRedirections.Add(new PidRequestRedirection(pidRedirection));
		}
	}

	private bool confirmVehicleConnectionByCheckingService01PidSupport;
	public bool ConfirmVehicleConnectionByCheckingService01PidSupport
	{
		get 
		{
			return this.confirmVehicleConnectionByCheckingService01PidSupport;
		}
		set 
		{
			this.confirmVehicleConnectionByCheckingService01PidSupport = value;
		}
	}

	/// <summary>
	/// These lists start empty, so a default-constructed profile has non-null lists until a setter
	/// replaces one.
	/// </summary>
	private global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.CustomConnectionConfirmationPidRequest> otherRequestsToConfirmVehicleConnection = new global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.CustomConnectionConfirmationPidRequest>();
	public global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.CustomConnectionConfirmationPidRequest> OtherRequestsToConfirmVehicleConnection
	{
		get 
		{
			return this.otherRequestsToConfirmVehicleConnection;
		}
		set 
		{
			this.otherRequestsToConfirmVehicleConnection = value;
		}
	}

	private global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.PidRequestRedirection> pidRedirections = new global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.PidRequestRedirection>();
	public global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.PidRequestRedirection> PidRedirections
	{
		get 
		{
			return this.pidRedirections;
		}
		set 
		{
			this.pidRedirections = value;
		}
	}

	private global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter> acceptedMessages = new global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter>();
	public global::System.Collections.Generic.List<global::Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter> AcceptedMessages
	{
		get 
		{
			return this.acceptedMessages;
		}
		set 
		{
			this.acceptedMessages = value;
		}
	}

	/// <summary>
	/// Key for this profile kind, read from the shared string table; the UDS profile reads a
	/// different entry.
	/// </summary>
	internal override global::System.String ProfileKey
	{
		get 
		{
			return global::StringTable.Lookup(30889);
		}
	}

	public Iso15765AdvancedConfiguration DeepClone()
	{
		// Reading DefaultBroadcastAddress yields the size-dependent default when no address is
		// stored, so the clone always stores a concrete address. After that the clone no longer
		// follows later CanIdSizeForConnection changes.
		Iso15765AdvancedConfiguration clone = new Iso15765AdvancedConfiguration
		{
			Enabled = Enabled,
			Name = Name,
			CanIdSizeForConnection = CanIdSizeForConnection,
			UseForInternalCombustionEngines = UseForInternalCombustionEngines,
			UseForElectricVehicles = UseForElectricVehicles,
			DefaultBroadcastAddress = DefaultBroadcastAddress.DeepClone(),
			ConfirmVehicleConnectionByCheckingService01PidSupport = ConfirmVehicleConnectionByCheckingService01PidSupport,
			MaximumEcuDetectionCount = MaximumEcuDetectionCount
		};
		// Confirmation requests and redirections are copied per element, so edits to the clone's
		// items do not reach the original.
		clone.OtherRequestsToConfirmVehicleConnection = OtherRequestsToConfirmVehicleConnection.Select(input => new CustomConnectionConfirmationPidRequest(input)).ToList();
		clone.Comments = Comments;
		// A null BaudRates on the source becomes an empty list on the clone.
		clone.BaudRates = BaudRates != null ? BaudRates.ToList() : new global::System.Collections.Generic.List<global::System.UInt32>();
		// A new list holding the same elements; unlike the other two lists, no per-element copy is
		// made.
		clone.AcceptedMessages = AcceptedMessages.ToList();
		clone.PidRedirections = PidRedirections.Select(input => input.DeepClone()).ToList();
		return clone;
	}
}
