/*
 * J2534 ioctl identifiers with fixed uint codes. No member has 0x06, so the values must stay
 * explicit.
 */
namespace Velbebex.Automotive.OBD.J2534;

public enum IoCtlId : uint
{
    GetConfig = 0x01,
    SetConfig = 0x02,
    ReadVBatt = 0x03,
    FiveBaudInit = 0x04,
    FastInit = 0x05,
    ClearTxBuffer = 0x07,
    ClearRxBuffer = 0x08,
    ClearPeriodicMsgs = 0x09,
    ClearMsgFilters = 0x0A,
    ClearFunctMsgLookupTable = 0x0B,
    AddToFunctMsgLookupTable = 0x0C
}
