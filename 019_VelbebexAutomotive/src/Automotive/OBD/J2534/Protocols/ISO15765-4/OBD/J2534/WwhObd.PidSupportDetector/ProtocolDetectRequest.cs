/*
 * Sends a fixed ELM327 query and turns the last reply line into an OBD-II protocol value. ParseRx
 * checks that line, and ParseSingleResponseString reads one digit from it, skipping a leading 'A'.
 * The digit is cast to an ELM327 protocol and mapped through Elm327ProtocolToObdiiProtocol. Result
 * is set only when this whole chain succeeds; any exception along it makes the parse return false.
 */
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.ELM327;

using System;
using System.Threading;

/// <summary>
/// Gets the Elm 327 protocol number.
/// </summary>
/// <seealso cref="Velbebex.Automotive.OBD.ELM327.IElmOutputRequest{Velbebex.Automotive.OBD.ObdiiProtocol}" />
internal sealed class ProtocolDetectRequest : IElmOutputRequest<ObdiiProtocol>
{
    /// <inheritdoc />
    public ObdiiProtocol Result { get; private set; }

    /// <inheritdoc />
    public string Tx => StringTable.Lookup(18893);

    /// <inheritdoc />
    public bool ParseRx(string[] rx)
    {
        // Only the final reply line is read; earlier lines are ignored.
        if (rx is not null && !string.IsNullOrEmpty(rx[^1]))
        {
            return this.ParseSingleResponseString(rx[^1]);
        }

        return false;
    }

    /// <summary>
    /// Maps the ELM327 protocols onto J2534 identifiers: both KWP speeds go to ISO14230-4 and all
    /// four CAN variants go to ISO15765. Automatic and unnamed values throw, and the caller's catch
    /// turns that into a failed parse.
    /// </summary>
    private static ObdiiProtocol Elm327ProtocolToObdiiProtocol(Elm327Protocol elm327Protocol)
    {
        return elm327Protocol switch
        {
            Elm327Protocol.Automatic => throw new Exception(StringTable.Lookup(18928)),
            Elm327Protocol.Iso142304KwpSlow or Elm327Protocol.Iso142304KwpFast =>
                (ObdiiProtocol)(byte)ObdiiJ2534ProtocolIdentifiers.ISO14230_4_KWP_REQUEST_RESPONSE,
            Elm327Protocol.Iso157564Can11Bit500K or Elm327Protocol.Iso157564Can29Bit500K
                or Elm327Protocol.Iso157564Can11Bit250K or Elm327Protocol.Iso157564Can29Bit250K =>
                (ObdiiProtocol)(byte)ObdiiJ2534ProtocolIdentifiers.ISO15765,
            Elm327Protocol.Iso91412 => (ObdiiProtocol)(byte)ObdiiJ2534ProtocolIdentifiers.ISO9141_2,
            Elm327Protocol.Saej1850Pwm => (ObdiiProtocol)(byte)ObdiiJ2534ProtocolIdentifiers.SAE_J1850_PWM,
            Elm327Protocol.Saej1850Vpw => (ObdiiProtocol)(byte)ObdiiJ2534ProtocolIdentifiers.SAE_J1850_VPW,
            var _ => throw new ArgumentOutOfRangeException(
                $"{StringTable.Lookup(18816)}{elm327Protocol}"),
        };
    }

    private bool ParseSingleResponseString(string text)
    {
        var parsedSuccessfully = false;

        // Replies that are empty or longer than eight characters are rejected without parsing.
        if (text.Length is > 0 and <= 8)
        {
            try
            {
                var value = 0;

                // For example, "A6" yields 6 and "3" yields 3. A bare "A" makes text[1] throw,
                // which is caught below as a failure.
                if (text[0] == 'A')
                {
                    // Automatic: the protocol in use follows.
                    var digitChar = text[1];
                    value = int.Parse(
                        digitChar.ToString(Thread.CurrentThread.CurrentUICulture),
                        System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    var digitChar = text[0];
                    value = int.Parse(
                        digitChar.ToString(Thread.CurrentThread.CurrentUICulture),
                        System.Globalization.CultureInfo.InvariantCulture);
                }

                // The cast does no range check, so a digit outside the enum reaches the mapping's
                // default arm and throws.
                var elm327Protocol = (Elm327Protocol)value;
                this.Result = Elm327ProtocolToObdiiProtocol(elm327Protocol);
                parsedSuccessfully = true;
            }
            catch (Exception)
            {
                // Result keeps its earlier value here, because it is assigned only after the
                // mapping succeeds.
                parsedSuccessfully = false;
            }
        }

        return parsedSuccessfully;
    }
}
