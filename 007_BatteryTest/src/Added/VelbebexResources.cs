namespace Velbebex.Properties
{
    /// <summary>
    /// The shared message the battery test's file loading traces (read from the battery test's resources).
    /// </summary>
    internal static class Resources
    {
        /// <summary>A signal of the file could not be read.</summary>
        public static string WriteInfo => BatteryTest.Properties.Resources.GetResourceManager().GetString("WriteInfo");
    }
}
