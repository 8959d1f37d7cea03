/*
 * Result states for a custom OBD-II value, where NoResultRetrievedYet is 0 and so is the default.
 */
namespace Velbebex.Automotive.OBD.Commands;

public enum ObdiiCustomResultState
{
    NoResultRetrievedYet,
    Success,
    PidNotSupportedByDevice,
    InsufficientBytesInResponse,
    NoFormulaUsed,
    ArithmeticError,
    CustomError,
    VehicleException,
    CommunicationTimeout,
    IsEmpty,
    IsNonPhysical
}
