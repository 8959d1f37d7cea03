/*
 * Support state of a DID. CheckingNotYetComplete is 0, so a default value means not yet checked.
 */
namespace Velbebex.Automotive.OBD.J2534.WwhObd;

public enum DidSupport
{
    CheckingNotYetComplete,
    Supported,
    Unsupported,
}
