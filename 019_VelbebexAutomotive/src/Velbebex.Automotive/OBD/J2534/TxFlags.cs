/*
 * Transmit flag bits as a uint flag set. For example, Blocking | ISO15765_FRAME_PAD gives
 * 0x00010040.
 */
using System;

namespace Velbebex.Automotive.OBD.J2534;

[Flags]
public enum TxFlags : uint
{
    Blocking = 0x00010000,

    CAN_29BIT_ID = 0x00000100,

    UsesExtendedAddressing = 0x00000080,

    ISO15765_FRAME_PAD = 0x00000040
}
