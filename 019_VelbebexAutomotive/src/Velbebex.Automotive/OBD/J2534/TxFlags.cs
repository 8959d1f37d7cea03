using System;

namespace Velbebex.Automotive.OBD.J2534;

[Flags]
public enum TxFlags : uint
{
    Blocking = 0x00010000,

    Can29BitId = 0x00000100,

    Iso15765AddrType = 0x00000080,

    ISO15765FramePad = 0x00000040
}
