namespace TorleLia.BrivaVik.Core.Units;

/// <summary>
/// A unit whose saved option values may be written in an older format.
/// </summary>
public interface ISupportsLegacyFormat
{
    /// <summary>
    /// Returns the option value in the current format.
    /// </summary>
    string FormatIfRequired(string optionValue);
}
