using Velbebex.Automotive.OBD.ELM327;

/// <summary>
///     ELM 327 battery voltage request.
///     The last response line (such as "12.6V") is parsed as a floating-point value, without its volt sign.
/// </summary>
/// <seealso cref="Velbebex.Automotive.OBD.ELM327.IElmOutputRequest{System.Single}" />
internal sealed class BatteryVoltageRequest : IElmOutputRequest<float>
{
    /// <inheritdoc />
    public float Result { get; private set; }

    /// <inheritdoc />
    public string Tx => StringTable.Lookup(18887);

    /// <inheritdoc />
    public bool ParseRx(string[] rx)
    {
        if (rx is not null && !string.IsNullOrEmpty(rx[^1]))
        {
            return this.ParseSingleResponseString(rx[^1]);
        }

        return false;
    }

    private bool ParseSingleResponseString(string text)
    {
        if (text.Length is > 0 and <= 8)
        {
            if (float.TryParse(text.TrimEnd('V'), out var resultOfParse))
            {
                this.Result = resultOfParse;
                return true;
            }
        }

        return false;
    }
}
