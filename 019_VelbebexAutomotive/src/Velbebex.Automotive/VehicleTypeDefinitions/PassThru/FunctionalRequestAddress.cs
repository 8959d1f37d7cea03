/*
 * Reads a functional (broadcast) request's address and CAN id size from the child values of a
 * vehicle type definition node, and keeps that node. Both values are parsed only when both child
 * values are present. If either is missing, nothing is thrown and Address and CanIdSize keep their
 * type defaults. When both are present, an unparsable id size throws first, then an address that
 * is neither hex nor decimal throws.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Numerics;

namespace Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

public class FunctionalRequestAddress
{
	private readonly CanIdSize canIdSize;
	private readonly int address;
	private readonly NamedNode associatedNode;

	public FunctionalRequestAddress(NamedNode associatedNode)
	{
		this.associatedNode = associatedNode;

		ChildNodes childNodes = AssociatedNode.ChildNodes;
		string? addressString = childNodes.GetNodeValue(
			Xml.OblongTypeDefinition.FunctionalRequestTags.Address);
		string? canIdSizeString = childNodes.GetNodeValue(
			Xml.OblongTypeDefinition.FunctionalRequestTags.CanIdSize);

		if (addressString != null && canIdSizeString != null)
		{
			if (!ConfigurationValueConversion.TryParseCanIdSize(
					canIdSizeString, out this.canIdSize))
			{
				throw new VehicleTypeDefinitionInvalidException(
					"The functional/broadcast request's can id size is invalid: " +
					canIdSizeString + ".");
			}

			if (!addressString.TryParseHexOrDecimal(out this.address))
				throw new VehicleTypeDefinitionInvalidException(
					"The functional/broadcast request's address (" + addressString +
					") is not a valid hex or decimal integer.");
		}
	}

	public int Address => address;

	public CanIdSize CanIdSize => canIdSize;

	public NamedNode AssociatedNode => associatedNode;
}
