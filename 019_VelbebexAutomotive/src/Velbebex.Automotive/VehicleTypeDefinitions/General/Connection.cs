/*
 * Abstract base for a vehicle connection that keeps the tree node it was read from and a name,
 * both fixed at construction.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General;

public abstract class Connection
{
    private readonly string name;
    private readonly NamedNode associatedNode;

    protected Connection(NamedNode node, string name)
    {
        this.name = name;
        this.associatedNode = node;
    }

    public string Name => name;

    public NamedNode AssociatedNode => associatedNode;
}
