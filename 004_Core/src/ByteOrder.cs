namespace QuavoRix;

/// <summary>
/// The order of the bytes of a number stored in an array.
/// </summary>
public enum ByteOrder
{
    /// <summary>The least significant byte first.</summary>
    LittleEndian,

    /// <summary>The most significant byte first.</summary>
    MSBFirst,

    /// <summary>Another name of <see cref="LittleEndian"/>.</summary>
    LSBFirst = LittleEndian,
}
