/*
 * Decompresses a Huffman-coded block stream. CopyStream drains an Inflater into the output in 80
 * KB chunks. The Inflater pulls bits through BitReader and parses one header per block to choose
 * stored, fixed-tree or dynamic-tree decoding. It writes every byte it emits into OutputWindow so
 * that length/distance matches can copy earlier output. A match that overruns the caller's buffer
 * is parked in pendingLength and pendingDistance and finished by the next Read. Decoding stops
 * once the block whose header carried the final flag is used up.
 */
using System;
using System.IO;

/// <summary>
/// Decompression of the block-compressed resource format.
/// </summary>
sealed class InflaterUtil
{
    /// <summary>
    /// Decompress the <c>input</c> data.
    /// </summary>
    /// <param name="input">The compressed data.</param>
    /// <param name="output">The output data.</param>
    public static void CopyStream(Stream input, Stream output)
    {
        var buffer = new byte[81920];
        var dinf = new Inflater(input);
        while (true)
        {
            int lenRead = dinf.Read(buffer, 0, buffer.Length);
            if (lenRead <= 0)
                break;
            output.Write(buffer, 0, lenRead);
        }
    }

    /// <summary>
    /// Reads the compressed blocks and produces the decompressed bytes.
    /// </summary>
    public sealed class Inflater
    {
        private const int StoredBlock = 9;
        private const int FixedBlock = 8;
        private const int DynamicBlock = 14;
        private const int EndOfBlock = 256;
        private const int StoredLengthMask = 5052;

        private BitReader reader;
        private HuffmanTrees trees;
        private bool finalBlock;
        private int storedRemaining;
        private long blockStartBits;
        private long blockEndBits;
        private bool finished;
        /// <summary>
        /// Bytes of a match still owed when the caller's buffer filled; ReadBlock pays these out
        /// before decoding any further symbols.
        /// </summary>
        private int pendingLength;
        private bool blockEnded;
        private OutputWindow window = new OutputWindow(32769);
        private int blockType = -1;
        private int pendingDistance = -1;

        public Inflater(Stream input)
        {
            reader = new BitReader(input);
        }

        /// <summary>
        /// Fills up to count bytes across block boundaries. When ReadBlock yields nothing, the
        /// block is spent, blockType returns to -1 and the next header is read. A short count
        /// therefore means the final block is done, and later calls return 0.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
                return 0;
            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !finished)
                    finished = !ReadBlockHeader();
                if (finished)
                    break;
                int lenRead = ReadBlock(buffer, offset + total, count - total);
                if (lenRead > 0)
                    total += lenRead;
                else
                    blockType = -1;
            }
            return total;
        }

        /// <summary>
        /// Returns false only when the previous header was marked final; otherwise it consumes one
        /// header and sets up state for ReadBlock.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (finalBlock)
                return false;
            blockStartBits = reader.BitsRead;
            finalBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(4);
            if (blockType == StoredBlock)
            {
                // Stored bytes start on a byte boundary, so the partial byte left in the bit
                // buffer is dropped first.
                reader.AlignToByte();
                int storedLength = reader.ReadBits(16) ^ StoredLengthMask;
                storedRemaining = storedLength;
                trees = null;
                blockEnded = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                trees = HuffmanTables.FixedTrees;
                blockEnded = false;
            }
            else if (blockType == DynamicBlock)
            {
                CodeEntry[] literalCodes, distanceCodes;
                ReadDynamicCodes(reader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                trees = HuffmanTables.CreateTrees(literalCodes, distanceCodes);
                blockEnded = false;
            }
            blockEndBits = reader.BitsRead;
            return true;
        }

        /// <summary>
        /// Returns how many bytes it placed, where 0 means the block is exhausted. Stored data is
        /// copied raw and also written to the window. Coded data is decoded symbol by symbol until
        /// count is met or the end-of-block symbol appears.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    int lenCopy = Math.Min(count, storedRemaining);
                    reader.ReadRawBytes(buffer, offset, lenCopy);
                    window.WriteBytes(buffer, offset, lenCopy);
                    storedRemaining -= lenCopy;
                    count -= lenCopy;
                    offset += lenCopy;
                }
            }
            else if (!blockEnded)
            {
                if (pendingLength > 0)
                    CopyMatch(buffer, ref offset, ref count);
                if (count > 0)
                {
                    do
                    {
                        int symbol = DecodeSymbol(reader, trees.LiteralTree);
                        // On end of block the bytes so far are returned; the next call then
                        // returns 0, which makes Read move on to the next header.
                        blockEnded = symbol == EndOfBlock;
                        if (blockEnded)
                            break;
                        if (symbol < 256)
                        {
                            buffer[offset++] = (byte)symbol;
                            window.WriteByte((byte)symbol);
                            count--;
                            continue;
                        }
                        // Symbols 257 to 285 begin a match: a length from the symbol plus extra
                        // bits, then a distance code. The pair is stored as pending so CopyMatch
                        // can split it over several calls.
                        if (symbol <= 285)
                        {
                            int length = DecodeLength(reader, symbol);
                            int distance = DecodeDistance(reader, trees.DistanceTree);
                            pendingDistance = distance;
                            pendingLength = length;
                            CopyMatch(buffer, ref offset, ref count);
                        }
                    } while (count > 0);
                }
            }
            blockEndBits = reader.BitsRead;
            return offset - start;
        }

        /// <summary>
        /// Copies min(pendingLength, count) bytes taken from distance bytes back in the window.
        /// When distance is below length, the match overlaps what it produces, so only distance
        /// bytes are fetched and then repeated. Example: distance 2 and length 5 over "ab" give two
        /// passes of ab and a final 1-byte copy, producing ababa. Each piece also goes into the
        /// window, and any remainder stays in pendingLength.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(pendingLength, count);
            byte[] history = window.ReadHistory(pendingDistance, Math.Min(length, pendingDistance));
            count -= length;
            pendingLength -= length;
            while (length > history.Length)
            {
                Array.Copy(history, 0, buffer, offset, history.Length);
                offset += history.Length;
                length -= history.Length;
                window.WriteBytes(history, 0, history.Length);
            }
            Array.Copy(history, 0, buffer, offset, length);
            offset += length;
            window.WriteBytes(history, 0, length);
        }

        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            int lenRead;
            while (count > 0 && (lenRead = Read(buffer, 0, Math.Min(1024, count))) > 0)
                count -= lenRead;
            return count <= 0;
        }

        public void ReadToEnd()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks from the root one bit per level, taking One on 1 and Zero on 0, until it reaches a
        /// leaf whose Value is the symbol.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
                node = reader.ReadBits(1) > 0 ? node.One : node.Zero;
            return node.Value;
        }

        private static int DecodeLength(BitReader reader, int symbol)
        {
            int baseLength, extraBits;
            HuffmanTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
                return baseLength + reader.ReadBits(extraBits);
            return baseLength;
        }

        /// <summary>
        /// Works like DecodeLength: the table base for the decoded symbol plus that many extra
        /// bits, read as an unsigned number.
        /// </summary>
        private static int DecodeDistance(BitReader reader, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            int distance = HuffmanTables.DistanceBase[symbol];
            int extraBits = HuffmanTables.DistanceExtraBits[symbol];
            if (extraBits > 0)
                return distance + reader.ReadBits(extraBits);
            return distance;
        }

        /// <summary>
        /// Parses a dynamic block's code description: a literal/length count of 257 to 288, a
        /// distance count of 1 to 32 and a code-length count of 4 to 19. Then 3-bit lengths are
        /// stored in CodeLengthOrder's sequence, with unlisted entries staying 0. The tree built
        /// from those decodes one combined length list, which is split at literalCount.
        /// </summary>
        private void ReadDynamicCodes(BitReader reader, out CodeEntry[] literalCodes, out CodeEntry[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = HuffmanTables.CodeLengthOrder;
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            HuffmanNode codeLengthTree = HuffmanTables.CreateTree(HuffmanTables.CreateCodes(codeLengthLengths));
            // Read as one list, so a repeat code may run from the last literal lengths into the
            // distance lengths.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
            literalCodes = new CodeEntry[literalCount];
            for (int i = 0; i < literalCount; i++)
                literalCodes[i].Length = lengths[i];
            HuffmanTables.AssignCodes(literalCodes);
            distanceCodes = new CodeEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++)
                distanceCodes[i].Length = lengths[i + literalCount];
            HuffmanTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Expands code-length symbols into count lengths: 0 to 15 are lengths, and 16 repeats the
        /// previous one 3 to 6 times. 17 leaves 3 to 10 entries, and 18 leaves 11 to 138 entries,
        /// at their initial 0. Example: 18 with extra bits 5 covers 16 entries; i grows by repeat -
        /// 1 because the loop adds the last 1.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    for (int j = 0; j < repeat; j++)
                        lengths[i + j] = lengths[i - 1];
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int repeat = reader.ReadBits(3) + 3;
                    i += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = reader.ReadBits(7) + 11;
                    i += repeat - 1;
                }
            }
            return lengths;
        }
    }

    /// <summary>
    /// Reads single bits from the underlying stream, lowest bit first.
    /// </summary>
    private sealed class BitReader
    {
        /// <summary>
        /// Loaded bits with the oldest at the low end; bitPosition counts those consumed and
        /// bitCount those loaded.
        /// </summary>
        private uint bitBuffer;
        private int bitPosition;
        private int bitCount;
        private Stream stream;
        internal long BitsRead;

        internal BitReader(Stream input)
        {
            stream = input;
        }

        /// <summary>
        /// Loads whole bytes only until count bits are available, then masks them out from
        /// bitPosition. Afterwards fewer than 8 loaded bits are left unread, which AlignToByte
        /// relies on. Example: buffer 0b10110110 at position 0 with count 3 gives 0b110 = 6 and
        /// moves position to 3.
        /// </summary>
        internal int ReadBits(int count)
        {
            BitsRead += count;
            for (int needed = count - (bitCount - bitPosition); needed > 0; needed -= 8)
            {
                // At end of stream ReadByte gives -1, and the checked cast throws
                // OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
            }
            int result = (int)(bitBuffer >> bitPosition) & ((1 << count) - 1);
            bitPosition += count;
            if (bitCount == bitPosition)
            {
                bitCount = bitPosition = 0;
                bitBuffer = 0u;
                return result;
            }
            if (bitPosition >= 8)
            {
                bitBuffer >>= bitPosition;
                bitCount -= bitPosition;
                bitPosition = 0;
            }
            return result;
        }

        /// <summary>
        /// Because fewer than 8 unread bits are buffered, discarding them lands on the next stream
        /// byte boundary; they still count in BitsRead.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitPosition)
                BitsRead += bitCount - bitPosition;
            bitCount = bitPosition = 0;
            bitBuffer = 0u;
        }

        /// <summary>
        /// Reads straight from the stream and bypasses the bit buffer, so it is only in step when
        /// that buffer is empty. That is the case after the stored header's align and 16-bit read.
        /// Short input throws EndOfStreamException.
        /// </summary>
        internal void ReadRawBytes(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int lenRead = stream.Read(buffer, offset, count);
                if (lenRead <= 0)
                    throw new EndOfStreamException();
                BitsRead += lenRead << 3;
                offset += lenRead;
                count -= lenRead;
            }
        }
    }

    /// <summary>
    /// Ring buffer holding the most recently produced bytes.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int position;
        internal int WindowSize;
        internal long TotalWritten;

        internal OutputWindow(int size)
        {
            WindowSize = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= WindowSize)
                position = 0;
            TotalWritten++;
        }

        internal void WriteBytes(byte[] data, int offset, int count)
        {
            TotalWritten += count;
            if (count >= WindowSize)
            {
                Array.Copy(data, offset + count - WindowSize, buffer, 0, WindowSize);
                position = 0;
                return;
            }
            // Wraparound split: at position 32760 with count 20, 9 bytes fill the end, 11 go to
            // the start and position becomes 11.
            if (position + count > WindowSize)
            {
                int firstPart = WindowSize - position;
                int secondPart = position + count - WindowSize;
                Array.Copy(data, offset, buffer, position, firstPart);
                Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }
            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == WindowSize)
                position = 0;
        }

        /// <summary>
        /// Returns length bytes beginning distance bytes behind the write position, in two copies
        /// where that span crosses the buffer end. Example: position 10, distance 15 and length 8
        /// give tail 5, so it copies indices 32764 to 32768 and then 0 to 2. Needs distance within
        /// WindowSize; CopyMatch keeps length no more than distance.
        /// </summary>
        internal byte[] ReadHistory(int distance, int length)
        {
            byte[] result = new byte[length];
            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, length);
                return result;
            }
            int tail = distance - position;
            if (tail < length)
            {
                Array.Copy(buffer, WindowSize - tail, result, 0, tail);
                Array.Copy(buffer, 0, result, tail, length - tail);
            }
            else
            {
                Array.Copy(buffer, WindowSize - tail, result, 0, length);
            }
            return result;
        }
    }
}
