namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

/// <summary>
/// The names of the NVH interface boxes and sensors that the default channel set-ups pick: the devices of
/// Settings/NvhHardware.xml start with them, and the sensors of Settings/SupportedSensors.xml (read as
/// "Accelerometer: &lt;first word&gt;" or "Microphone: &lt;first word&gt;") hold them. An interface is found
/// by the start of its name, a sensor by a part of its name, so each is one word no other name contains.
/// </summary>
internal static class Dia
{
    /// <summary>The three-axis interface box (channels Z, X, Y).</summary>
    public const string Adm_Box_1_Sensor = "ThreeAxisBox";

    /// <summary>The single-axis interface box, and its accelerometer.</summary>
    public const string Adm_Box_1_X_Sensor = "SingleAxis";

    /// <summary>The first (IEPE) input of the BNC+ box, and the IEPE accelerometer on it.</summary>
    public const string Adm_Box_1_IEPE_1_X = "BncPlusIepe";

    /// <summary>The second input of the BNC+ box, and the microphone on it.</summary>
    public const string Adm_Box_1_Iepe_2_Sensor = "BncPlusMicrophone";

    /// <summary>The microphone input (noise measurement with a single microphone).</summary>
    public const string Microphone = "MicrophoneInput";

    /// <summary>The plug-in's own microphone, as the hard-coded sensor list names it.</summary>
    public const string InternalMicrophone = "Microphone: Internal";
}
