/*
 * Reads single bits from byte arrays and read-only byte spans, with the position counted across
 * the whole buffer in one of three BitOrder layouts. Each overload checks the position against
 * HighestValidBitIndex, turns it into a byte index and an in-byte offset, and passes both to the
 * single-byte BitIsSet. BitIsNotSet negates that result.
 */
using System;

namespace Velbebex.Numerics
{
    public static class ByteExtensions
    {
        public static bool BitIsSet(this byte[] bytes, int bitPosition, BitOrder bitOrdering)
        {
            int byteIndex;
            int offsetBitPosition;
            // For a byte buffer this is Length * 8 - 1, so an empty buffer gives -1 and every
            // position fails the range check below.
            int highestValidBitIndex = bytes.HighestValidBitIndex();

            if (bitPosition < 0 || bitPosition > highestValidBitIndex)
            {
                throw new ArgumentOutOfRangeException(nameof(bitPosition));
            }

            switch (bitOrdering)
            {
                case BitOrder.Bit0IsLowBitOfLastIndex:
                    {
                        // Counts from the far end: with 2 bytes (highest index 15), position 0
                        // becomes 15, giving byte 1 and offset 7 - 7 = 0, while position 15 gives
                        // byte 0 and offset 7.
                        bitPosition = highestValidBitIndex - bitPosition;
                        byteIndex = bitPosition / 8;
                        offsetBitPosition = 7 - bitPosition % 8;
                        break;
                    }
                case BitOrder.Bit0IsLowBitOfIndex0:
                    {
                        bitPosition = highestValidBitIndex - bitPosition;
                        byteIndex = bitPosition / 8;
                        offsetBitPosition = 7 - bitPosition % 8;
                        // Same arithmetic as the previous case, then the byte index is mirrored:
                        // with 2 bytes, position 0 lands on byte 0 at offset 0, and position 8 on
                        // byte 1 at offset 0.
                        byteIndex = bytes.Length - 1 - byteIndex;
                        break;
                    }

                case BitOrder.Bit0IsHighBitOfIndex0:
                    {
                        // No reversal here: position 0 is byte 0 at offset 7, and position 9 is
                        // byte 1 at offset 6.
                        byteIndex = bitPosition / 8;
                        offsetBitPosition = (7 - bitPosition % 8);
                        break;
                    }
                default:
                    // A BitOrder value without a case here throws even though the position passed
                    // the range check.
                    throw new NotImplementedException();
            }

            return bytes[byteIndex].BitIsSet(offsetBitPosition);
        }

        public static bool BitIsNotSet(this byte[] bytes, int bitPosition, BitOrder bitOrdering)
        {
            return BitIsSet(bytes, bitPosition, bitOrdering) == false;
        }

        /// <summary>
        /// Mirrors the array overload step by step, so any change to a mapping must be made in
        /// both.
        /// </summary>
        public static bool BitIsSet(this ReadOnlySpan<byte> bytes, int bitPosition, BitOrder bitOrdering)
        {
            int byteIndex;
            int offsetBitPosition;
            int highestValidBitIndex = bytes.HighestValidBitIndex();

            if (bitPosition < 0 || bitPosition > highestValidBitIndex)
            {
                throw new ArgumentOutOfRangeException(nameof(bitPosition));
            }

            switch (bitOrdering)
            {
                case BitOrder.Bit0IsLowBitOfLastIndex:
                    {
                        bitPosition = highestValidBitIndex - bitPosition;
                        byteIndex = bitPosition / 8;
                        offsetBitPosition = 7 - bitPosition % 8;
                        break;
                    }
                case BitOrder.Bit0IsLowBitOfIndex0:
                    {
                        bitPosition = highestValidBitIndex - bitPosition;
                        byteIndex = bitPosition / 8;
                        offsetBitPosition = 7 - bitPosition % 8;
                        byteIndex = bytes.Length - 1 - byteIndex;
                        break;
                    }

                case BitOrder.Bit0IsHighBitOfIndex0:
                    {
                        byteIndex = bitPosition / 8;
                        offsetBitPosition = (7 - bitPosition % 8);
                        break;
                    }
                default:
                    throw new NotImplementedException();
            }

            return bytes[byteIndex].BitIsSet(offsetBitPosition);
        }

        public static bool BitIsNotSet(this ReadOnlySpan<byte> bytes, int bitPosition, BitOrder bitOrdering)
        {
            return BitIsSet(bytes, bitPosition, bitOrdering) == false;
        }
    }
}
