/*
 * Shared base for vehicle types and categories, holding a display name and the source tree node;
 * the node is reachable only internally, and ToString returns the name.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General;

public abstract class VehicleOrCategory
{
    private readonly string name;
    private readonly NamedNode associatedNode;

    internal VehicleOrCategory(NamedNode node, string name)
    {
        this.name = name;
        this.associatedNode = node;
    }

    public string Name => name;

    internal NamedNode GetAssociatedNode() => associatedNode;

    public override string ToString() => Name;
}
