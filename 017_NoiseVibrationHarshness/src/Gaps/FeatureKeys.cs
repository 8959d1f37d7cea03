namespace NoiseVibrationHarshness
{
    /// <summary>
    /// The names of the OEM features the plug-in reads (the same names <see cref="Settings.OemFeatures"/> reads).
    /// </summary>
    internal static class FeatureKeys
    {
        public const string DefaultAccelerometerConfiguration = "DefaultAccelerometer";
        public const string DefaultTyreCorrection = "tyre-correction-default";
        public const string DefaultBasicDatabaseControlConfiguration = "IsUsingBasicDatabaseUserControl";
        public const string DefaultNvhWizardConfiguration = "EnableNvhWizard";
        public const string CalculateRoadSpeed = "CalculateRoadSpeed";
        public const string OemVariant = "Variant";
        public const string PulleyDefaultUnit = "PulleyDefaultUnit";
    }

    /// <summary>
    /// The values of the OEM features when the OEM sets none.
    /// </summary>
    internal static class FeatureDefaultValues
    {
        public const string AccelerometerConfiguration = "Accelerometer25g";
        public const bool BasicDatabaseControlConfiguration = false;
        public const bool NvhWizardConfiguration = true;
        public const bool CalculateRoadSpeed = false;
    }

    /// <summary>
    /// The names of the security features the plug-in reads.
    /// </summary>
    internal static class SecurityStrings
    {
        public const string Rp1210Searching = "EnableRP1210Search";
    }

    /// <summary>
    /// Texts the plug-in writes to the trace.
    /// </summary>
    internal static class NoiseVibrationHarshnessStrings
    {
        public const string MethodEnteredTracePoint = "Method entered";
        public const string NewMethodEnteredTracePoint = "Method entered (new)";
    }
}

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// The key under which the plug-in registers the probe statuses of the scope's channels (the key the
    /// settings ask for them under).
    /// </summary>
    internal static class DeviceProbe
    {
        public const string ChannelsOnScreenKey = "ChannelProbeStatuses";
    }
}
