using Velbebex.Automotive.OBD.ELM327;

/// <summary>
///     Elm 327 request that accepts any response.
/// </summary>
/// <seealso cref="Velbebex.Automotive.OBD.ELM327.IElmRequest" />
internal sealed class EmptyElmRequest : IElmRequest
{
    /// <inheritdoc />
    public string Tx => StringTable.Lookup(19096);

    /// <inheritdoc />
    public bool ParseRx(string[] rx)
    {
        // Any reply counts as success, including a null array.
        return true;
    }
}
