/*
 * Builds a vehicle type from its definition node by turning each child under Connections into a
 * connection object. Children that carry a plain value are skipped. Each remaining child must name
 * an EquipmentType, and only PassThru becomes a connection while other types are ignored. The
 * definition is rejected when nothing usable is found, and the resulting list is exposed read-only
 * as Connections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General;

public class VehicleType : VehicleOrCategory
{
    private readonly ReadOnlyCollection<Connection> supportedConnections;

    internal VehicleType(NamedNode vehicleTypeNode, string name)
        : base(vehicleTypeNode, name)
    {
        var connections = new List<Connection>();
        var immediateChildren = vehicleTypeNode.GetNodesWithPath("Connections");

        foreach (var immediateChild in
                 immediateChildren.Where(child => child is not NodeWithValue))
        {
            var childNodes = immediateChild.ChildNodes;
            var equipmentType = childNodes.GetNodeValue("EquipmentType");
            // A missing Description becomes an empty string, while a missing EquipmentType is an
            // error that aborts the whole vehicle type.
            var description = childNodes.GetNodeValue("Description") ?? string.Empty;
            if (equipmentType == null)
            {
                throw new VehicleTypeDefinitionInvalidException(
                    $"Vehicle type \"{name}\" missing required \"EquipmentType\" property");
            }

            switch (equipmentType)
            {
                case "PassThru":
                    Connection? passThruConnection = new PassThruConnection(immediateChild, description);
                    connections.Add(passThruConnection);
                    break;

                // Unknown equipment types are dropped without error; a vehicle type listing only
                // such entries fails the count check below.
                case var _:
                    break;
            }
        }

        // For example, two Connections children with EquipmentType PassThru and some other value
        // yield one connection, while children with no PassThru entry throw here.
        if (connections.Count == 0)
        {
            throw new VehicleTypeDefinitionInvalidException(
                $"Vehicle type \"{name}\" does not support any known connection method types");
        }

        supportedConnections = connections.AsReadOnly();
    }

    public ReadOnlyCollection<Connection> Connections => supportedConnections;

    /// <summary>No vehicle type: the handler connects with the selected protocol alone.</summary>
    public static VehicleType? Unrecognized => null;
}
