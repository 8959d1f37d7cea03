namespace MelnoZa.Common.Loading;

/// <summary>
/// The meta header that may stand before a plug-in's own data in a data file: "HellCatBinaryFile" and a format
/// number (format 3 is followed by the plug-in's version and the host's name/value pairs).
/// </summary>
public static class MetaFileFormat
{
    /// <summary>The meta header without its format number.</summary>
    public const string FormatStringWithoutVersion = "HellCatBinaryFile";
}
