/*
 * Holds the literal/length and distance trees that BuildTreePair builds.
 */
#nullable disable

internal sealed class TreePair
{
    internal TreeNode LiteralTree;
    internal TreeNode DistanceTree;
}
