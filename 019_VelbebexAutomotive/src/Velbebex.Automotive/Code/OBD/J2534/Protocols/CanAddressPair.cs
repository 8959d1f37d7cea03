/// <summary>
/// Holds a pair of CAN IDs.
/// </summary>
internal sealed class CanAddressPair
{
    /// <summary>
    /// Both IDs are fixed at construction; the pair exposes no way to change them.
    /// </summary>
    readonly uint firstId;
    readonly uint secondId;

    internal CanAddressPair(uint firstId, uint secondId)
    {
        this.firstId = firstId;
        this.secondId = secondId;
    }

    public uint GetFirstId()
    {
        return firstId;
    }

    public uint GetSecondId()
    {
        return secondId;
    }
}
