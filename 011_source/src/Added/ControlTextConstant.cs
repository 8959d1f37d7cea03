namespace CylinderCompression.CompensationSettings
{
    /// <summary>
    /// Texts the compensation settings write to the trace when a setting changes.
    /// </summary>
    internal static class ControlTextConstant
    {
        public const string CompensationActive = "Sensor volume compensation ";
        public const string CompensationStateActive = "on";
        public const string CompensationStateInactive = "off";
        public const string UsePressureSensorCaption = "Pressure sensor ";
        public const string Enabled = "enabled";
        public const string Disabled = "disabled";
        public const string CompensationCategory = "Compression";
        public const string CompensationClass = "CompensationValuesUI";
    }
}
