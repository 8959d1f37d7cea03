/*
 * String keys for saving signal history and the frequency tracker, plus three interface names.
 * Code comparing against them matches the exact text.
 */
namespace NoiseVibrationHarshness;
public static class VibrationConstants
{
    public const string SaveSignalHistory = "SaveSignalHistory";
    public const string SingleSignalHistory = "SingleSignalHistory";
    public const string SaveSignalHistoryWithZoom = "SaveSignalHistoryWithZoom";
    public const string SaveFrequencyTracker = "SaveFrequencyTracker";
    /// <summary>
    /// The text is "TA149", unlike the constant's name.
    /// </summary>
    public const string ThreeAxisInterfaceName = "TA149";
    public const string VelbebexBncPlusTriaxialAccelerometerInterfaceName = "VelbebexBNC+ Triaxial Accelerometer";
    public const string VelbebexBncPlusMicrophoneInterfaceName = "VelbebexBNC+ Microphone";
}
