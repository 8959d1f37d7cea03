namespace Velbebex.Devices
{
    /// <summary>
    /// Messages of the converter exceptions about the unit.
    /// </summary>
    internal static class ConverterMessages
    {
        /// <summary>
        /// Texts for failures of the unit itself. The driver-level texts are kept apart in
        /// ConverterDriverMessages.
        /// </summary>
        public const string MessageOfBusy = "The converter is busy.";
        public const string MessageOfDisconnected = "The converter has been disconnected.";
        public const string MessageOfHasNoData = "The converter has no data.";
        public const string MessageOfNotFound = "No converter was found.";
    }

    /// <summary>
    /// Messages of the converter exceptions about the driver.
    /// </summary>
    internal static class ConverterDriverMessages
    {
        /// <summary>
        /// Texts for failures to find the native driver or to bind its expected entry points.
        /// </summary>
        public const string MessageOfNotFound = "The converter driver is not installed.";
        public const string MessageOfIncompatibleVersion = "The converter driver does not have the expected functions (incompatible version).";
    }
}
