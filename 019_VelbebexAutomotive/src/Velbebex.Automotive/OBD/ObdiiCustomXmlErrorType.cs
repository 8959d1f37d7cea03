/*
 * Error kinds for custom OBD-II XML input, with None as 0, the default.
 */
namespace Velbebex.Automotive.OBD;

public enum ObdiiCustomXmlErrorType
{
    None,
    PidFormatError,
    PidToLarge,
    NullNodeValue,
    FormulaSyntaxError
}
