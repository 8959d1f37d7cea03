/// <summary>
/// Pairs the literal/length and distance tree roots that CreateTrees returns.
/// </summary>
internal sealed class FixedTrees
{
    internal HuffmanNode LiteralTree;
    internal HuffmanNode DistanceTree;

    public FixedTrees()
    {
    }
}
