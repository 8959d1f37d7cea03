/*
 * Extension methods splitting a 16-bit unsigned value into its bytes, e.g. 0x1234 gives high byte
 * 0x12 and low byte 0x34.
 */
using System.Runtime.CompilerServices;

namespace Velbebex.Numerics
{
    public static class UInt16Extensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte HighByte(this ushort value) { return (byte)((value & 0xFF00) >> 8); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte LowByte(this ushort value) { return (byte)(value & 0xFF); }
    }
}
