/*
 * Receive status bits as a uint flag set, listed out of bit order: for example, TxMsgType is 0x1
 * and FiveByteCanIds is 0x100.
 */
using System;

namespace Velbebex.Automotive.OBD.J2534;

[Flags]
public enum RxStatus : uint
{
    FiveByteCanIds = 0x00000100,

    RxBreak = 0x00000004,

    ISO15765FirstFrame = 0x00000002,

    TxMsgType = 0x00000001,

    ExtendedAddress = 0x00000080
}
