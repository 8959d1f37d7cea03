/*
 * Abstract protocol base exposing the tree node captured by its primary constructor.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General;

public abstract class Protocol(NamedNode protocolNode)
{
    public NamedNode AssociatedNode => protocolNode;
}
