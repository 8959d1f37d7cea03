namespace Velbebex.Automotive.OBD;

public enum ObdiiCustomXmlErrorType
{
    NoError,
    PidValueInvalid,
    PidOutOfRange,
    MissingData,
    InvalidFormula
}
