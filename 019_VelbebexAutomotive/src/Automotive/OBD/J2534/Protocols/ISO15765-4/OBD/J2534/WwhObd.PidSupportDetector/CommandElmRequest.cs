using Velbebex.Automotive.OBD.ELM327;

/// <summary>
///     Elm 327 command request that accepts any response.
/// </summary>
/// <seealso cref="Velbebex.Automotive.OBD.ELM327.IElmRequest" />
internal sealed class CommandElmRequest : IElmRequest
{
    private readonly string tx;

    /// <summary>
    /// The command text is looked up once, when the object is built, and reused for every send.
    /// </summary>
    public CommandElmRequest()
    {
        this.tx = StringTable.Lookup(18905);
    }

    /// <inheritdoc />
    public string Tx => this.tx;

    /// <inheritdoc />
    public bool ParseRx(string[] rx)
    {
        // Any reply counts as success, including a null array.
        return true;
    }
}
