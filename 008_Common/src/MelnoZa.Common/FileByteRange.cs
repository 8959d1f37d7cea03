namespace MelnoZa.Common;

/// <summary>Represents a file byte range.</summary>
/// <param name="StartPosition">Starting position of the byte range.</param>
/// <param name="Length">Length of the range.</param>
public readonly record struct FileByteRange(long StartPosition, long Length);
