/*
 * Parses a pass-thru connection node of a vehicle type definition into its CAN id size, J2534
 * protocol id, baud rate, accepted-message filters, optional functional request address and UDS or
 * OBD-II protocol items. All of these are read once in the constructor and exposed read-only.
 * ConvertToAdvancedConfiguration turns a connection holding exactly one protocol item into an
 * AdvancedConfiguration with a single UDS or ISO 15765 entry, copying the connection-level values
 * into it. The PID helper methods hand this connection to each item's own conversion.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using UdsProtocol = Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices.UdsProtocol;
using ObdiiProtocol = Velbebex.Automotive.VehicleTypeDefinitions.Obdii.ObdiiProtocol;
using CanAcceptedFilter = Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter;
using QuavoRix;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Numerics;

namespace Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

public class PassThruConnection : Connection
{
	private readonly CanIdSize canIdSize;
	private readonly J2534ProtocolId connectionProtocol;
	private readonly ReadOnlyCollection<AcceptedMessagesFilter> messageFilters;
	private readonly ReadOnlyCollection<Protocol> protocols;
	private readonly FunctionalRequestAddress? functionalRequestAddress;
	private readonly uint baudRate;

	/// <summary>
	/// Steps run in a fixed order: id size, protocol id, baud rate, filters, functional request,
	/// then protocols. Any invalid value throws VehicleTypeDefinitionInvalidException before the
	/// later steps run. GetMessageFilters and GetProtocols read AssociatedNode, which the base
	/// constructor has already set.
	/// </summary>
	public PassThruConnection(NamedNode connectionNode, string connectionName) :
		base(connectionNode, connectionName)
	{
		ChildNodes childNodes = connectionNode.ChildNodes;

		string? idSize = childNodes.GetNodeValue(
			Xml.OblongTypeDefinition.PassThruConnectionTags.IdSize);
		// A missing value and an unparsable one share one check, so a missing size shows up as
		// empty text in the message.
		if (idSize == null || !ConfigurationValueConversion.TryParseCanIdSize(
			idSize, out CanIdSize canIdSize))
		{
			throw new VehicleTypeDefinitionInvalidException(
				"The vehicle type definition Can Id Size is invalid: " + idSize);
		}
		this.canIdSize = canIdSize;

		string? protocolId = childNodes.GetNodeValue(
			Xml.OblongTypeDefinition.PassThruConnectionTags.ProtocolId);
		if (protocolId == null ||
			!ConfigurationValueConversion.TryGetProtocolId(protocolId, out J2534ProtocolId protocol))
		{
			throw new VehicleTypeDefinitionInvalidException(
				"The vehicle type definition Can Id Size is invalid: " + idSize);
		}
		this.connectionProtocol = protocol;

		string? baudString = childNodes.GetNodeValue(
			Xml.OblongTypeDefinition.PassThruConnectionTags.BaudRate);
		uint baudRate = default;
		// uint.TryParse rejects fractions, negative numbers and values above 4294967295, so
		// "500000.5" or "-500" throws here just as a missing value does.
		if (baudString == null || !uint.TryParse(baudString, out baudRate))
		{
			throw new VehicleTypeDefinitionInvalidException(
				"The baud rate is invalid. It's probably missing.");
		}
		this.baudRate = baudRate;

		// Filters are built before the functional request and the protocols, but none of these
		// steps reads another's result.
		messageFilters = GetMessageFilters().AsReadOnly();
		NamedNode[] functionalRequestNodes = connectionNode.GetNodesWithPath(
			PassThruDefinitionXml.FunctionalRequestAddress, true);

		// Only nodes that are not NodeWithValue count as functional request entries. Two or more
		// throw; with none, FunctionalRequestAddress stays null.
		var afterWhere = functionalRequestNodes
			.Where(static a => a is not NodeWithValue);
		if (afterWhere.Count() > 1)
		{
			throw new VehicleTypeDefinitionInvalidException(
				"There is more than one functional/broadcast request in the vehicle " +
				"type definition file. This is disallowed.");
		}

		if (afterWhere.Any())
		{
			this.functionalRequestAddress = new FunctionalRequestAddress(
				afterWhere.First());
		}

		protocols = GetProtocols().AsReadOnly();
	}

	public CanIdSize CanIdSize => canIdSize;

	public J2534ProtocolId ConnectionProtocol => connectionProtocol;

	public ReadOnlyCollection<AcceptedMessagesFilter> MessageFilters => messageFilters;

	public ReadOnlyCollection<Protocol> Protocols => protocols;

	public FunctionalRequestAddress? FunctionalRequestAddress =>
		functionalRequestAddress;

	public uint BaudRate => baudRate;

	public bool SingleProtocolItemPresent => Protocols.Count == 1;

	public bool MultipleProtocolItemsPresent => Protocols.Count > 1;

	/// <summary>
	/// Each Single* flag needs exactly one protocol item, so with zero or several items every one
	/// of them is false.
	/// </summary>
	public bool SingleObdiiProtocolItemPresent => SingleProtocolItemPresent &&
		Protocols[0] is ObdiiProtocol;

	public bool SingleUdsProtocolItemPresent => SingleProtocolItemPresent &&
		Protocols[0] is UdsProtocol;

	public bool SingleObdiiOrUdsProtocolItemPresent => SingleObdiiProtocolItemPresent ||
		SingleUdsProtocolItemPresent;

	/// <summary>
	/// Returns null when there are zero or several protocol items. Several items are logged; zero
	/// items return without a log entry. With one item the result holds exactly one UDS or ISO
	/// 15765 configuration.
	/// </summary>
	public AdvancedConfiguration ConvertToAdvancedConfiguration()
	{
		AdvancedConfiguration? config = null;

		if (MultipleProtocolItemsPresent)
		{
			Tracer.WriteInfo(
				"Velbebex Automotive: " +
				"The pass-thru to advanced configuration conversion did nothing because " +
				"the connection contains multiple protocols. The latter resulting " +
				"configuration will probably not be valid at all! Many more human hours " +
				"to fix it, sorry! Heck, this whole 'read the XML in, convert it to " +
				"the serializable format' is not even going to work because the " +
				"vehicle type definition wasn't deserialized the normal way! I don't " +
				"feel like dealing with all this! Tar and feather me if it's a bug " +
				"and not caused by you, the user.", "", true, false);
		}

		if (SingleProtocolItemPresent)
		{
			Protocol protocol = Protocols[0];
			if (protocol is Obdii.ObdiiProtocol obdiiProtocol)
				config = ObdiiAdvancedConfiguration(obdiiProtocol);

			if (protocol is UnifiedDiagnosticServices.UdsProtocol udsProtocol)
				config = UdsAdvancedConfiguration(udsProtocol);

			// Reached with null only when the single item is neither an ObdiiProtocol nor a
			// UdsProtocol.
			if (config == null)
			{
				Tracer.WriteInfo(
					"Velbebex Automotive: " +
					"Nothing done in the pass-thru to advanced configuration conversion. " +
					"The connection was empty. Whatever you wanted to do is not possible " +
					"and will cause errors (probably).", "", true, false);
			}
		}
		return config;
	}

	/// <summary>
	/// Builds one Protocol per non-value Protocol node, in node order. The list is presized to the
	/// node count, so a connection without protocol nodes yields an empty list rather than an
	/// error.
	/// </summary>
	private List<Protocol> GetProtocols()
	{
		IEnumerable<NamedNode> pt = AssociatedNode
			.GetNodesWithPath(PassThruDefinitionXml.Protocol, true)
			.Where(static a => a is not NodeWithValue);
		List<Protocol> protocols = new(pt.Count());

		foreach (NamedNode protocolNode in pt)
		{
			ChildNodes connection = protocolNode.ChildNodes;
			string? name = connection.GetNodeValue(
				Xml.VehicleTypeDefinition.PassThruProtocolTags.Name);

			if (name == null)
				throw new VehicleTypeDefinitionInvalidException(
					"This connection " +
					"is missing a protocol name. That is not good. 'Problems?'");

			// Whitespace is removed and the name upper-cased with the invariant culture before
			// matching, so the spacing and case of the name in the file do not affect the match.
			switch (name.RemoveWhitespace().ToUpper(CultureInfo.InvariantCulture))
			{
				case Xml.OblongTypeDefinition.ProtocolTags.Uds:

					protocols.Add(new UdsProtocol(protocolNode));
					break;

				case Xml.OblongTypeDefinition.ProtocolTags.Obdii:

					protocols.Add(new ObdiiProtocol(protocolNode));
					break;

				// Any other name, including an empty one, stops the whole parse instead of being
				// skipped.
				default:
					throw new VehicleTypeDefinitionInvalidException(
						"The name of this protocol is invalid: " + name +
						". The only valid ones are " +
						"\"" + Xml.OblongTypeDefinition.ProtocolTags.Uds + "\" and " +
						"\"" + Xml.OblongTypeDefinition.ProtocolTags.Obdii + "\".");
			}
		}

		return protocols;
	}

	/// <summary>
	/// Every non-value AcceptedMessages node must carry a valid id size or the parse throws. A node
	/// that lacks either address is skipped silently, and only nodes with both addresses contribute
	/// filters.
	/// </summary>
	private List<AcceptedMessagesFilter> GetMessageFilters()
	{
		List<AcceptedMessagesFilter> filters = new();
		foreach (NamedNode responseAddress in AssociatedNode
			.GetNodesWithPath(PassThruDefinitionXml.AcceptedMessages, true)
			.Where(static a => a is not NodeWithValue))
		{
			string? rxId = responseAddress.ChildNodes
				.GetNodeValue(Xml.OblongTypeDefinition.AcceptedMessagesFilterTags.AcceptedResponseAddress);

			string? flowControlAddress = responseAddress.ChildNodes
				.GetNodeValue(Xml.OblongTypeDefinition.AcceptedMessagesFilterTags.FlowControlAddress);

			string? canIdSize = responseAddress.ChildNodes
				.GetNodeValue(Xml.OblongTypeDefinition.AcceptedMessagesFilterTags.CanIdSize);

			if (canIdSize == null ||
				!ConfigurationValueConversion.TryParseCanIdSize(
					canIdSize, out CanIdSize idSize))
			{
				throw new VehicleTypeDefinitionInvalidException(
					"The can id size is invalid: " + canIdSize);
			}

			if (rxId != null && flowControlAddress != null)
			{
				// FlowControlFilterRange is given both address strings and the id size. Each
				// non-null filter it enumerates becomes one entry, so one node can add several
				// filters.
				foreach (CanAcceptedFilter? filter in new
					FlowControlFilterRange(rxId, flowControlAddress, idSize))
				{
					if (filter != null)
						filters.Add(new AcceptedMessagesFilter(filter));
				}
			}
		}
		return filters;
	}

	/// <summary>
	/// Sets the single baud rate, the id size, both vehicle kinds and the optional broadcast
	/// address on the UDS entry. The accepted-message filters are not copied on this path.
	/// </summary>
	private AdvancedConfiguration UdsAdvancedConfiguration(UdsProtocol udsProtocol)
	{
		UdsIso15765AdvancedConfiguration udsIso15765AdvancedConfiguration = new(
			this, udsProtocol) { Enabled = true, Name = "From pass-thru"};

		udsIso15765AdvancedConfiguration.BaudRates = new List<uint>(1) { BaudRate };
		udsIso15765AdvancedConfiguration.CanIdSizeForConnection = CanIdSize;
		udsIso15765AdvancedConfiguration.UseForInternalCombustionEngines = true;
		udsIso15765AdvancedConfiguration.UseForElectricVehicles = true;
		// The broadcast address uses the functional request's own id size, which can differ from
		// the connection's CanIdSize.
		if (FunctionalRequestAddress != null)
			udsIso15765AdvancedConfiguration.DefaultBroadcastAddress = new CanAddress(
				FunctionalRequestAddress.CanIdSize, FunctionalRequestAddress.Address);
		udsIso15765AdvancedConfiguration.Comments = string.Empty;
		var udsConfiguration = udsIso15765AdvancedConfiguration;

		return new AdvancedConfiguration
		{
			UdsIso15765AdvancedConfigurations = { udsConfiguration }
		};
	}

	/// <summary>
	/// Builds the ISO 15765 entry from the OBD-II item's connection check and PID redirections.
	/// Item conversions that return null are dropped by WhereNotNull, so the lists can be shorter
	/// than the source lists.
	/// </summary>
	private AdvancedConfiguration ObdiiAdvancedConfiguration(ObdiiProtocol obdiiProtocol)
	{
		Iso15765AdvancedConfiguration iso15765AdvancedConfiguration =
			new Iso15765AdvancedConfiguration
			{
				Name = "From a VTD.",
				ConfirmVehicleConnectionByCheckingService01PidSupport =
					obdiiProtocol.ConfirmVehicleConnectionByCheckingService01PidSupport,

				OtherRequestsToConfirmVehicleConnection = obdiiProtocol
					.OtherRequestsToConfirmVehicleConnection
					.Select(ConvertPidRequests)
					.WhereNotNull()
					.ToList(),

				PidRedirections = obdiiProtocol.PidRedirections
					.Select(ConvertRedirections)
					.WhereNotNull()
					.ToList()
			};

		// Each pass-thru filter becomes a new Iso15765 filter with the same two addresses and id
		// size.
		iso15765AdvancedConfiguration.AcceptedMessages = MessageFilters
			.Select(static a => a.ToAdvancedConfigurationEquivalent())
			.ToList();

		iso15765AdvancedConfiguration.Enabled = true;
		iso15765AdvancedConfiguration.Name = "From a VTD.";
		iso15765AdvancedConfiguration.BaudRates = new List<uint>(1) { BaudRate };
		iso15765AdvancedConfiguration.CanIdSizeForConnection = CanIdSize;
		iso15765AdvancedConfiguration.UseForInternalCombustionEngines = true;
		iso15765AdvancedConfiguration.UseForElectricVehicles = true;
		if (FunctionalRequestAddress != null)
			iso15765AdvancedConfiguration.DefaultBroadcastAddress =
				new CanAddress(FunctionalRequestAddress.CanIdSize,
					FunctionalRequestAddress.Address);
		iso15765AdvancedConfiguration.Comments = string.Empty;
		var iso15765Configuration = iso15765AdvancedConfiguration;

		return new AdvancedConfiguration
		{
			Iso15765Configurations = { iso15765Configuration }
		};
	}

	/// <summary>
	/// Both helpers pass this connection to the item's own conversion, which may return null.
	/// </summary>
	private Configuration.Iso15765.CustomConnectionConfirmationPidRequest?
		ConvertPidRequests(
			Obdii.CustomConnectionConfirmationPidRequest pidRequest) =>
		pidRequest.ToAdvancedConfigurationEquivalent(this);

	private Configuration.Iso15765.PidRequestRedirection? ConvertRedirections(
		Obdii.PidRedirection pidRedirection) =>
		pidRedirection.ToAdvancedConfigurationEquivalent(this);
}
