namespace NoiseVibrationHarshness
{
    /// <summary>
    /// to create an IVehicleInterfaceManager reference to use the Noise interface
    /// </summary>
    public class InterfaceManagerCreator
    {
        /// <summary>
        /// Create an IVehicleInterfaceManager reference
        /// </summary>
        public static InterfaceManager CreateInterfaceManager(Settings.VibrationSettings aVibrationSettings)
        {

            // Each call builds a new InterfaceManager from the given settings; nothing is cached
            // or shared between callers.
            return new InterfaceManager(aVibrationSettings);
        }
    }
}
