/*
 * A tree leaf that stores a string value, which can be replaced after construction (as
 * language-dependent entries do), while the constructor rejects a null initial value.
 */
using System;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitionHandling;

public class NodeWithValue: NamedNode
{
    private string? value;

    public NodeWithValue(string name, string value)
        : base(name)
    {
        ArgumentNullException.ThrowIfNull(value);
        this.Value = value;
    }

    public override string? Value
    {
        get => this.value;
        set => this.value = value;
    }
}
