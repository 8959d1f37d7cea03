namespace NoiseVibrationHarshness.Settings;

/// <summary>
/// The pieces the channel names of the results are built from.
/// </summary>
internal static class Tags
{
    public const string ENUM_CHANNELPHYS = "Channel ";
    public const string COMMANWITHSPACE = ", ";
    public const string LEFTBRACKET = " (";
    public const string RIGHTBRACKET = ")";

    /// <summary>The letter of the first channel; the channel numbered n is shown as this letter plus n - 1.</summary>
    public const char JOIN_COMPOSITE_CHANNELS = 'A';
}
