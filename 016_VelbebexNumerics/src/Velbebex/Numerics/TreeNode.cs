/*
 * Binary tree node: Left follows a 0 bit, Right a 1.
 */
#nullable disable

internal sealed class TreeNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal TreeNode Left;
    internal TreeNode Right;
}
