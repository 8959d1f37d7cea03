/*
 * Data types a type specification can name: integers signed and unsigned, IEEE floats, strings,
 * byte strings and bit fields, many with big-endian variants.
 */
using System;

namespace AtfxTools
{
    public enum TypeSpecDataType
    {
        /// <summary>
        /// No explicit values: Boolean is 0 and each next member adds one, ending with
        /// ByteStrLittleEndian at 29.
        /// </summary>
        Boolean,
        Byte,
        Short,
        Long,
        LongLong,
        IeeeFloat4,
        IeeeFloat8,
        ShortBigEndian,
        LongBigEndian,
        LongLongBigEndian,
        Ieeefloat4BigEndian,
        Ieeefloat8BigEndian,
        String,
        ByteStr,
        ByteStrBigEndian,
        SByte,
        SByteFlagsBigEndian,
        UShort,
        UShortBigEndian,
        ULong,
        ULongBigEndian,
        StringUtf8,
        StringUtf8FlagsBigEndian,
        BitInt,
        BitIntBigEndian,
        BitUint,
        BitUIntBigEndian,
        BitIeeeFloat,
        BitIeeeFloatBigEndian,
        /// <summary>
        /// New members belong here at the end, since inserting one earlier shifts every later
        /// value.
        /// </summary>
        ByteStrLittleEndian
    }
}
