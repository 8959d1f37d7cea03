using System;
using System.IO;

namespace MelnoZa.Common
{
    /// <summary>
    /// This is a utility class for writing "named data block" files. Each file
    /// consists of one or more data blocks, each with a unique name and
    /// data size. Data are stored in little-endian form when written to a stream
    /// by the underlying BinaryWriter object.
    /// Strings are stored in UTF-8 format.
    /// Each data block has this format:
    /// {
    ///     string  DataBlockName;
    ///     64-bit  DataSize;
    ///     byte[DataSize]  DataBlock;
    /// }
    /// 
    /// This layout allows reading the table of contents rapidly and also supports 
    /// associating large arbitrary amounts of data with a block name.
    /// This supports random access to the BinaryReader base stream object.
    /// </summary>
    public class BinaryWriterNamedDataBlockWriter
    {
        /// <summary>
        /// Indicates whether block has been started.
        /// </summary>
        private bool BlockHasBeenStarted;

        /// <summary>
        /// Indicates whether block has been finished.
        /// </summary>
        private bool BlockHasBeenFinished;

        /// <summary>
        /// Writer we use to write to the block.
        /// </summary>
        private BinaryWriter _Writer;

        /// <summary>
        /// Name of this data block.
        /// </summary>
        private string _DataBlockName;

        /// <summary>
        /// Position of name of this data block at Start of Writing.
        /// </summary>
        private long _NameFilePosition;

        /// <summary>
        /// Position of data size within stream.
        /// </summary>
        private long _DataSizePosition;

        /// <summary>
        /// Position of first byte of data within stream.
        /// </summary>
        private long _DataPosition;

        /// <summary>
        /// Position of 1 past end of block.
        /// </summary>
        private long _FirstByteAfterDataPosition;

        /// <summary>
        /// Initialize the BinaryWriterNamedDataBlockWriter instance.
        /// </summary>
        /// <param name="writer">The base BinaryWriter object we use to write to the
        /// file in the native little-endian format.</param>
        /// <param name="dataBlockName">Name of the data block.</param>
        public BinaryWriterNamedDataBlockWriter(BinaryWriter writer, string dataBlockName)
        {
            _Writer = writer;
            _DataBlockName = dataBlockName;
        }

        /// <summary>
        /// Writer we use to write to the block.
        /// </summary>
        public BinaryWriter Writer
        {
            get => _Writer;
            private set => _Writer = value;
        }

        /// <summary>
        /// Get name of the data block.
        /// </summary>
        public string DataBlockName
        {
            get => _DataBlockName;
            private set => _DataBlockName = value;
        }

        /// <summary>
        /// Position of name of this data block at Start of Writing.
        /// </summary>
        public long NameFilePosition
        {
            get => _NameFilePosition;
            private set => _NameFilePosition = value;
        }

        /// <summary>
        /// Position of data size within stream.
        /// </summary>
        public long DataSizePosition
        {
            get => _DataSizePosition;
            private set => _DataSizePosition = value;
        }

        /// <summary>
        /// Position of first byte within stream.
        /// </summary>
        public long DataPosition
        {
            get => _DataPosition;
            private set => _DataPosition = value;
        }

        /// <summary>
        /// Position of 1 past end of block.
        /// </summary>
        public long FirstByteAfterDataPosition
        {
            get => _FirstByteAfterDataPosition;
            private set => _FirstByteAfterDataPosition = value;
        }

        /// <summary>
        /// Start the data block we're writing.
        /// </summary>
        public void Start()
        {
            // Each instance writes exactly one block header, so a second Start is rejected.
            if (BlockHasBeenStarted)
            {
                throw new InvalidOperationException("This data block has already been updated.");
            }

            // The block begins wherever the stream currently is. The caller writes the data
            // through Writer between Start and End.
            NameFilePosition = Writer.BaseStream.Position;
            // BinaryWriter writes the name length-prefixed in UTF-8, which matches the ReadString
            // call in BinaryReaderNamedDataBlockReader.
            Writer.Write(DataBlockName);
            // Make room for the DataSize that will be written at End of Writing
            DataSizePosition = Writer.BaseStream.Position;
            // Eight bytes, the same width that End writes and that the reader reads with
            // ReadInt64.
            Writer.Write((Int64)0);
            DataPosition = Writer.BaseStream.Position;
            BlockHasBeenStarted = true;
        }

        /// <summary>
        /// Finish writing the data block.
        /// </summary>
        public void End()
        {
            if (!BlockHasBeenStarted)
            {
                throw new InvalidOperationException("Block must be started before it can be ended.");
            }

            if (BlockHasBeenFinished)
            {
                throw new InvalidOperationException("Block has already been finished... Nothing more can be written via this instance.");
            }

            // The current position marks the end of the data, so End must be called with the
            // stream left just after the last data byte.
            FirstByteAfterDataPosition = Writer.BaseStream.Position;
            Int64 dataSize;
            // Seeking back to patch the size requires a seekable stream.
            Writer.BaseStream.Position = DataSizePosition;
            // Example: data at 20 and the stream at 120 gives a size of 100. If nothing was
            // written, the size is 0.
            dataSize = FirstByteAfterDataPosition - DataPosition;
            Writer.Write(dataSize);
            // Returns to the end of the block so the next block can be written straight after it.
            Writer.BaseStream.Position = FirstByteAfterDataPosition;
            BlockHasBeenFinished = true;
        }

        /// <summary>
        /// Write an empty data block... not useful except for exercising this class.
        /// </summary>
        public void WriteEmptyBlock()
        {
            // Produces a header with a size of 0 and no data bytes.
            Start();
            // No data
            End();
        }

    }
}
