namespace NoiseVibrationHarshness.Tach
{
    /// <summary>Names shared with the advanced diagnostic tool whose OEM settings the tacho reads.</summary>
    internal static class AgiCommunicationsConstants
    {
        /// <summary>The prefix of the files the diagnostic tool unpacks into the user data folder.</summary>
        public const string AdvancedDiagnosticTool_PackedResourcePrefix = "AdvancedDiagnosticTool_";

        /// <summary>The OEM settings file.</summary>
        public const string oemSettingsJson = "oemSettings.json";
    }
}
