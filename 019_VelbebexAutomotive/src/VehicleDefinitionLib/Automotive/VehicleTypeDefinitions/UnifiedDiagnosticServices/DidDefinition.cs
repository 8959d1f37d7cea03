/*
 * Holds one DID definition read from a definition-tree node: its name, enabled flag, numeric
 * value, when to send the request, optional physical addressing and the values expected in the
 * response. The private parse helpers read hexadecimal or decimal text from the tree and write
 * straight into the backing fields. They throw VehicleTypeDefinitionInvalidException when a
 * required value is missing or invalid. Whether an addressing node exists decides between physical
 * and functional requests.
 */
using System.Collections.ObjectModel;

using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using QuavoRix;
using Velbebex.Numerics;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.Exceptions;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

public partial class DidDefinition
{

	private readonly NamedNode associatedNode;

	public NamedNode AssociatedNode
	{
		get
		{
			return associatedNode;
		}
	}



	private readonly string name;

	public string Name
	{
		get
		{
			return name;
		}
	}

	private readonly bool enabled;

	public bool Enabled
	{
		get
		{
			return enabled;
		}
	}

	private readonly WhenToSendDidRequest whenToSendDidRequest;

	public WhenToSendDidRequest WhenToSendDidRequest
	{
		get
		{
			return whenToSendDidRequest;
		}
	}



	/// <summary>
	/// Any of these strings separates entries, so 'Always+After_Mode_22', 'Always, After_Mode_22'
	/// and 'Always After_Mode_22' split alike; adjacent separators produce empty entries that match
	/// no keyword.
	/// </summary>
	private static readonly ReadOnlyCollection<string> didWhenToSendRequestSeparator = new List<string>(3) { "+", ",", " " }.AsReadOnly();




	/// <summary>
	/// Matching is case-insensitive. The input is upper-cased and split, and each entry loses every
	/// character that IsNotAToZ flags, except underscores and digits. Each entry is then compared
	/// with the three keywords, and a match ORs its flag in. Null gives None, unknown entries are
	/// ignored and repeats are harmless. Example: 'always + after_mode_22' splits into ALWAYS, two
	/// empty entries and AFTER_MODE_22, giving Always | AfterMode22.
	/// </summary>
	public static WhenToSendDidRequest WhenToSendDidRequestFromString(string whenToSendRequestsAsString)
	{
		WhenToSendDidRequest whenToSendRequests = WhenToSendDidRequest.None;

		string[] whenToSendRequestsSplit;
		int r;
		if (whenToSendRequestsAsString is not null)
		{
			whenToSendRequestsSplit = whenToSendRequestsAsString.ToUpperInvariant().Split(didWhenToSendRequestSeparator, StringSplitOptions.None);
			for (r = 0; r < whenToSendRequestsSplit.Length; r++)
			{
				string entryToTest = whenToSendRequestsSplit[r];
				entryToTest = entryToTest.RemoveAllWhere(character => CharTools.IsNotAToZ(character) && character != '_' && (character < '0' || character > '9'));

				if (entryToTest == "ALWAYS")
				{
					whenToSendRequests |= WhenToSendDidRequest.Always;

				}
				else if (entryToTest == "AFTER_FINISHED_CODING_JOB")
				{
					whenToSendRequests |= WhenToSendDidRequest.AfterFinishedCodingJob;

				}
				else if (entryToTest == "AFTER_MODE_22")
				{
					whenToSendRequests |= WhenToSendDidRequest.AfterMode22;
				}
			}
		}
		return whenToSendRequests;
	}


	/// <summary>
	/// Set only by ParseAddressingNode; false means requests go out functionally.
	/// </summary>
	private bool usePhysicalRequest = false;

	public bool UsePhysicalRequest
	{
		get
		{
			return usePhysicalRequest;
		}
		private set
		{
			usePhysicalRequest = value;
		}
	}

	/// <summary>
	/// Always the inverse of UsePhysicalRequest, so exactly one addressing mode applies.
	/// </summary>
	public bool UseFunctionalRequest
	{
		get
		{
			return !UsePhysicalRequest;
		}
	}

	
	private int outgoingRequestAddress;

	public int OutgoingRequestAddress
	{
		get
		{
			return outgoingRequestAddress;
		}
	}

	private int incomingResponseAddress;

	public int IncomingResponseAddress
	{
		get
		{
			return incomingResponseAddress;
		}
	}

	private CanIdSize datagramSizeRequestId;

	public CanIdSize PhysicalRequestCanIdSize
	{
		get
		{
			return datagramSizeRequestId;
		}
	}

	/// <summary>
	/// Writes directly into didValue through the out argument; a null or unparseable string is a
	/// definition error.
	/// </summary>
	private void ParseDidValue(string didValueAsString)
	{
		if (didValueAsString is not null)
		{
			if (didValueAsString.TryParseHexOrDecimal<int>(out didValue))
			{

			}
			else
			{
				throw new VehicleTypeDefinitionInvalidException("node DidValue with value '" + didValueAsString + "' is not a valid hexadecimal or decimal number");
			}
		}
		else
		{
			throw new VehicleTypeDefinitionInvalidException("nodeDidValue is null. that should be the did value");
		}
	}


	private int didValue;

	public int DidValue
	{
		get
		{
			return didValue;
		}
	}


	/// <summary>
	/// The response length is optional: the property is cleared first and a null string leaves it
	/// null, while text that is present but not a number throws.
	/// </summary>
	private void ParseHexOrDecimalForResponseLength(string responseLengthAsString)
	{
		SizeOfRequestedDataInBytes = null;
		if (responseLengthAsString is not null)
		{
			if (responseLengthAsString.TryParseHexOrDecimal<int>(out int value))
			{
				SizeOfRequestedDataInBytes = value;
			}
			else
			{
				throw new VehicleTypeDefinitionInvalidException("node DID expected response length with value '" + responseLengthAsString + "' is not a valid hexadecimal or decimal number");
			}
		}
	}



	private int? sizeOfRequestedDataInBytes;

	/// <summary>
	/// A null node selects functional addressing and leaves both addresses and the CAN ID size at
	/// their defaults. A present node makes all three children mandatory: outgoing address,
	/// incoming address and RequestDatagramSize. Each is parsed into its backing field or reported
	/// as missing or invalid.
	/// </summary>
	private void ParseAddressingNode(NamedNode addressingNode)
	{
		UsePhysicalRequest = addressingNode is not null;

		if (addressingNode is not null)
		{
			ChildNodes childs = addressingNode.ChildNodes;
			string valueAsString = childs.GetNodeValue("OutgoingRequestAddress");
			if (valueAsString is not null)
			{
				if (valueAsString.TryParseHexOrDecimal<int>(out outgoingRequestAddress))
				{

				}
				else
				{
					throw new VehicleTypeDefinitionInvalidException("node OutgoingRequestAddress with value '" + valueAsString + "' is not a valid hexadecimal or decimal number");
				}
			}
			else
			{
				throw new VehicleTypeDefinitionInvalidException("nodeOutgoingRequestAddress is missing");
			}
			valueAsString = childs.GetNodeValue("IncomingResponseAddress");
			if (valueAsString is not null)
			{
				if (valueAsString.TryParseHexOrDecimal<int>(out incomingResponseAddress))
				{

				}
				else
				{
					throw new VehicleTypeDefinitionInvalidException("node IncomingResponseAddress with value '" + valueAsString + "' is not a valid hexadecimal or decimal number");
				}
			}
			else
			{
				throw new VehicleTypeDefinitionInvalidException("nodeIncomingResponseAddress is missing");
			}
			valueAsString = childs.GetNodeValue("RequestDatagramSize");
			if (valueAsString is not null)
			{
				if (ConfigurationValueConversion.TryParseCanIdSize(valueAsString, out datagramSizeRequestId))
				{

				}
				else
				{
					throw new VehicleTypeDefinitionInvalidException("node RequestDatagramSize with value '" + valueAsString + "' is not a valid hexadecimal or decimal number");
				}
				// A size that parses but equals CanIdSize.None is rejected too, so a physical
				// request always carries an ID size other than None.
				if (datagramSizeRequestId == CanIdSize.None)
				{
					throw new VehicleTypeDefinitionInvalidException("node RequestDatagramSize with value '" + valueAsString + "' is not a valid hexadecimal or decimal number");
				}
			}
			else
			{
				throw new VehicleTypeDefinitionInvalidException("nodeRequestDatagramSize is missing");
			}
		}
	}


	public int? SizeOfRequestedDataInBytes
	{
		get
		{
			return sizeOfRequestedDataInBytes;
		}
		private set
		{
			sizeOfRequestedDataInBytes = value;
		}
	}





	private readonly ReadOnlyCollection<ValueInDidResponse> valuesInDidResponse;



	public ReadOnlyCollection<ValueInDidResponse> ValuesInResponse
	{
		get
		{
			return valuesInDidResponse;
		}
	}


	/// <summary>
	/// Reads AssociatedNode, so associatedNode must be assigned first. Every DidResponse node under
	/// it that is not a NodeWithValue becomes one ValueInDidResponse, in query order. Count runs
	/// the query once to size the list, and the loop runs it again.
	/// </summary>
	private List<ValueInDidResponse> BuildValuesInResponseListFromNode()
	{
		IEnumerable<NamedNode> resultingNamedNode = from node
													in
													AssociatedNode.GetNodesWithPath("DidResponse", true)
													where node is not NodeWithValue
								select node;

		List<ValueInDidResponse> didResponses = new(resultingNamedNode.Count());
		foreach (NamedNode currentNode in resultingNamedNode)
		{
			ValueInDidResponse valueInDidResponse = new ValueInDidResponse(currentNode);
			didResponses.Add(valueInDidResponse);
		}

		return didResponses;
	}


}
