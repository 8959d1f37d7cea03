namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

/// <summary>
/// The names of the NVH interface boxes and sensors that the default channel set-ups pick (as the devices in
/// Settings/NvhHardware.xml and the sensors in Settings/SupportedSensors.xml are named). An interface is found
/// by the start of its name, a sensor by a part of its name.
/// </summary>
internal static class Dia
{
    /// <summary>The three-axis interface box (channels Z, X, Y).</summary>
    public const string Adm_Box_1_Sensor = "Adm_Box_1_Sensor";

    /// <summary>The single-axis interface box, and its accelerometer.</summary>
    public const string Adm_Box_1_X_Sensor = "Adm_Box_1_X_Sensor";

    /// <summary>The first IEPE input of the BNC+ box, and the IEPE accelerometer on it.</summary>
    public const string Adm_Box_1_IEPE_1_X = "Adm_Box_1_IEPE_1_X";

    /// <summary>The second IEPE input of the BNC+ box, and the microphone on it.</summary>
    public const string Adm_Box_1_Iepe_2_Sensor = "Adm_Box_1_Iepe_2_Sensor";

    /// <summary>The microphone input (noise measurement with a single microphone).</summary>
    public const string Microphone = "Microphone Input";
}
