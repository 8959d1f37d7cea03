namespace MelnoZa.Common
{
    /// <summary>How <see cref="AppendedFileDataWriter.FinishWriting"/> closes the appended data.</summary>
    public enum FinishWritingOptions
    {
        /// <summary>No checksum is stored.</summary>
        None,

        /// <summary>An MD5 checksum of the stream is stored to detect corruption.</summary>
        UsingMD5
    }
}
