using System.IO;

namespace MelnoZa.Common
{
    /// <summary>
    /// This is a utility class for reading "named data block" files as
    /// created by BinaryWriterNamedDataBlockWriter. Such files are
    /// slightly more flexible than straight data files. Each file consists
    /// of one or more data blocks, each with a unique name and data size.
    /// Data are stored in little-endian form.
    /// Strings are stored in UTF-8 format.
    /// </summary>
    public class BinaryReaderNamedDataBlockReader
    {
        /// <summary>
        /// Position within the stream of the start of the data block.
        /// </summary>
        private readonly long StartOfBlockPositionInStream;

        /// <summary>
        /// Indicates whether data about this data block has been read.
        /// </summary>
        private bool ReadDataAboutDataBlock;

        /// <summary>
        /// Reader we use to read from the block.
        /// </summary>
        private BinaryReader _Reader;

        /// <summary>
        /// Name of this data block.
        /// </summary>
        private string? _BlockName;

        /// <summary>
        /// Amount of data within this data block (in bytes).
        /// </summary>
        private long _DataSize;

        /// <summary>
        /// Stream position at which data for this data block is found.
        /// </summary>
        private long _DataStreamPosition;

        /// <summary>
        /// Initialize the BinaryReaderNamedDataBlockReader instance.
        /// </summary>
        /// <param name="reader">The base BinaryReader object we use to read from the
        /// file in the native little-endian format.</param>
        public BinaryReaderNamedDataBlockReader(BinaryReader reader)
        {
            // The header is read lazily from this position, so the stream must sit on the first
            // byte of a block's name when the reader is constructed.
            StartOfBlockPositionInStream = reader.BaseStream.Position;

            _Reader = reader;
            _BlockName = string.Empty;
        }

        /// <summary>
        /// Reader we use to read from the block.
        /// </summary>
        public BinaryReader Reader
        {
            get => _Reader;
            private set => _Reader = value;
        }

        /// <summary>
        /// Get the block name (read at the current position in the stream).
        /// </summary>
        public string BlockName
        {
            get
            {
                GatherDataAboutDataBlock();
                return _BlockName!;
            }

            private set => _BlockName = value;
        }

        /// <summary>
        /// Get the size of the data within this block (in bytes).
        /// </summary>
        public long DataSize
        {
            get
            {
                GatherDataAboutDataBlock();
                return _DataSize;
            }

            private set => _DataSize = value;
        }

        /// <summary>
        /// Get position within the stream at which the data for this data block starts.
        /// </summary>
        public long DataStreamPosition
        {
            get
            {
                GatherDataAboutDataBlock();
                return _DataStreamPosition;
            }

            private set => _DataStreamPosition = value;
        }

        /// <summary>
        /// Get position within the stream of the byte that immediately follows
        /// the end of this data block.
        /// </summary>
        public long AfterBlockStreamPosition => DataStreamPosition + DataSize;

        /// <summary>
        /// Position the stream at the first byte of the data for this block.
        /// </summary>
        public void SeekToDataInStream() => Reader.BaseStream.Position = DataStreamPosition;

        /// <summary>
        /// Position the stream at the first byte after this data block.
        /// </summary>
        public void SeekToNextByteAfterBlockInStream() => Reader.BaseStream.Position = AfterBlockStreamPosition;

        /// <summary>
        /// Skip past and save information about the data block if we haven't already.
        /// </summary>
        private void GatherDataAboutDataBlock()
        {

            // Header fields are read once and cached; later property reads return the cached
            // values.
            if (ReadDataAboutDataBlock)
            {
                return;
            }

            // Reading a property must not move the caller's stream position, so it is saved here
            // and restored in the finally block, even if a read throws.
            var savedPosition = Reader.BaseStream.Position;
            try
            {
                Reader.BaseStream.Position = StartOfBlockPositionInStream;
                BlockName = Reader.ReadString();
                DataSize = Reader.ReadInt64();
                // Data starts right after the 8-byte size. For the name "abc" (1 length byte plus
                // 3 bytes), data starts 12 bytes past the block start.
                DataStreamPosition = Reader.BaseStream.Position;
                // Set only after all three fields are read, so a failed read leaves the flag false
                // and the next property access retries.
                ReadDataAboutDataBlock = true;
            }
            finally
            {
                Reader.BaseStream.Position = savedPosition;
            }
        }
    }
}
