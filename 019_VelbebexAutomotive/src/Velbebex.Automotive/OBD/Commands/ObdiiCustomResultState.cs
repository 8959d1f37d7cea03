namespace Velbebex.Automotive.OBD.Commands;

public enum ObdiiCustomResultState
{
    NoResultRetrievedYet,
    ValueRetrievedSuccessfully,
    PidNotSupportedByDevice,
    TooFewBytesInResponse,
    EmptyFormula,
    ArithmeticError,
    Error
}
