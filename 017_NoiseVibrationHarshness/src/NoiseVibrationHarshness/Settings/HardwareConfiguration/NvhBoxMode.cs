namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

/// <summary>
/// Only the first thirteen names have their own values, 0 to 12; every later name aliases one of
/// them, so a switch cannot list both an alias and its target.
/// </summary>
public enum NvhBoxMode
{
    /// <summary>
    /// SingleAxis is zero, so a default NvhBoxMode reads as single axis.
    /// </summary>
    SingleAxis,
    ThreeAxis,
    TriAxial,

    BncPlusMicrophone,

    // the IEPE accelerometer input of a BNC+ box
    Iepe,

    // the other inputs an interface box can be set to
    ConditionMonitoring,
    PsvSteroMode,
    Both,
    SpeedMode,

    // the sets of interfaces and sensors to offer (SensorInterface)
    AccelCompatibleMode,
    MicrophoneCompatibleMode,
    Ta144CompatibleMode,
    General,

    // the other names the callers give the same modes
    X = SingleAxis,
    Vibration = SingleAxis,
    VibrationMode = SingleAxis,
    NVHbox2Config = SingleAxis,
    VelbebexConnectProbeAcceleration = SingleAxis,
    /// <summary>
    /// NotSet and None are not separate states; they equal ThreeAxis and BncPlusMicrophone.
    /// </summary>
    NotSet = ThreeAxis,
    XYZ = ThreeAxis,
    Box_3D = ThreeAxis,
    NVHBoxAccelerometerMicrophoneConfig = ThreeAxis,
    Triaxial = TriAxial,
    Box_2D = TriAxial,
    NVHBoxTriAxisConfig = TriAxial,
    Microphone = BncPlusMicrophone,
    Noise = BncPlusMicrophone,
    OneOscilloscopeChannel = BncPlusMicrophone,
    None = BncPlusMicrophone, // the box of the microphone set-up (UsesMicrophone); the interface list reads every interface whatever the mode
    Analog = SingleAxis, // the ATFX export's names: one channel a box,
    Frequency2595 = ThreeAxis, // the boxes of several channels (linked into one data set a box),
    Frequency5965 = TriAxial,
    Canon = BncPlusMicrophone, // and a microphone
    BncAcceleration = Iepe,
    BncPlusMainChannel = Iepe
}
