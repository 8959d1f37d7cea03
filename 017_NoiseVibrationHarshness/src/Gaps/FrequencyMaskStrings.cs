/*
 * Collects the separator characters and the upper-case header and unit tokens that a frequency
 * mask CSV importer compares against; the class holds only constants.
 */
namespace NoiseVibrationHarshness.FrequencyMasks;

/// <summary>
/// The separators and the header words (upper case, padded with spaces) the frequency mask CSV importer looks for.
/// </summary>
internal static class Strings
{
    public const char Comma = ',';
    public const char DoubleQuote = '"';
    public const char CommaPadded = ' ';
    public const char CommaSingle = ' ';
    public const string Space = " ";
    public const string SpaceTwo = "  ";
    public const string Tab = "\t";
    public const string TabSpace = "\t ";
    public const string SpaceTab = " \t";

    /// <summary>
    /// FREQ and LIMIT are the column header words.
    /// </summary>
    public const string Frequency = "FREQ";
    public const string Limit = "LIMIT";

    public const string HzAlt = "(HZ)";
    public const string HzAlt2 = " HZ ";
    public const string Rpm = "RPM";
    public const string Cpm = "CPM";
    public const string G = "(G)";
    public const string Dbg = "DBG";
    public const string MPerSecond = "M/S2";
    public const string MPerSecond2 = "M/S^2";
    public const string DbA = "DBA";
    public const string DbA2 = "DB(A)";
    public const string DbB = "DBB";
    public const string DbB2 = "DB(B)";
    public const string DbC = "DBC";
    public const string DbC2 = "DB(C)";
    public const string Dbl = "DBL";
    /// <summary>
    /// With its spaces, " DB " does not occur inside DBA, DBB, DBC, DBL or their bracketed forms,
    /// so those tokens do not also contain the plain decibel token.
    /// </summary>
    public const string Decibels = " DB ";
}
