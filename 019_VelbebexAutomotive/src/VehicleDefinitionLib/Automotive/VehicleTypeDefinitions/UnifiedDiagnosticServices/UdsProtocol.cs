/*
 * Builds a UDS protocol description from a definition-tree node. The base Protocol constructor
 * runs first. Then every UdsDid node under the protocol node that is not a NodeWithValue becomes a
 * DidDefinition, kept in query order in the read-only DidDefinitions collection.
 */
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using System.Collections.ObjectModel;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

public class UdsProtocol:Protocol
{

	public UdsProtocol(NamedNode protocolNode)
		: base(protocolNode)
	{

		IEnumerable<NamedNode> resultingNamedNode = from node
													in
													protocolNode.GetNodesWithPath("UdsDid", true)
													where node is not NodeWithValue
													select node;

		List<DidDefinition> didDefinitionsList = new(resultingNamedNode.Count());

		foreach (NamedNode currentNode in resultingNamedNode)
		{
			DidDefinition didDefinition = new DidDefinition(currentNode);
			didDefinitionsList.Add(didDefinition);
		}

		didDefinitions = didDefinitionsList.AsReadOnly();
	}





	private readonly ReadOnlyCollection<DidDefinition> didDefinitions;

	public ReadOnlyCollection<DidDefinition> DidDefinitions
	{
		get
		{
			return didDefinitions;
		}
	}

}
