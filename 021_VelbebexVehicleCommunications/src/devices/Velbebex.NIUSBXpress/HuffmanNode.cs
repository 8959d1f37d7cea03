/// <summary>
/// Decoding tree node: leaves hold a symbol in Value; inner nodes branch left on 0, right on 1.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Value;
    internal HuffmanNode Left;
    internal HuffmanNode Right;

    public HuffmanNode()
    {
    }
}
