namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

/// <summary>
/// Members without an explicit value are numbered by position, SingleAxis 0 through ChangeMode 9,
/// so inserting or reordering shifts every later number. Aliases add no values and cannot be told
/// apart from their target at run time.
/// </summary>
public enum SensorSetup
{
    SingleAxis,
    ThreeAxis,
    Multiple,
    ThreeAxisPlusSingle,
    BncPlusTriaxial,
    BncPlusTriaxialPlusSingle,
    BncPlusMicrophone,
    TriaxialPlusBncPlusMicrophone,
    BncPlus,

    // the set-up chosen by hand, box by box
    ChangeMode,

    // the other names the callers give the same set-ups
    Single = SingleAxis,
    SingleMode = SingleAxis,
    TwoPointGroundVehicleAxle = SingleAxis,
    TriAxis = ThreeAxis,
    ThreeAxisMic = ThreeAxis,
    TriAxisAccelerometer = ThreeAxis,
    TriaxialAccelerometer = ThreeAxis,
    ThreeAxisBoxA3401 = ThreeAxis,
    ThreeAxisAccelerationWithThreeAxisRotation = ThreeAxis,
    BothModes = Multiple,
    AdvanceChannels = Multiple,
    Sensor_6_Axis = Multiple,
    Vehicle_Comms_6_Axis = Multiple,
    ThreeAxisPlusSingleChannel = ThreeAxisPlusSingle,
    Slim = ThreeAxisPlusSingle,
    FourChannelOnly = ThreeAxisPlusSingle,
    TriAxisAccelerometerAndTacho = ThreeAxisPlusSingle,
    /// <summary>
    /// ToString on a shared value may give any of its names; Bulldog may print as BncPlusTriaxial.
    /// </summary>
    Bulldog = BncPlusTriaxial,
    Formula = BncPlusTriaxial,
    TriaxialChannels = BncPlusTriaxial,
    BulldogPlusSingleChannel = BncPlusTriaxialPlusSingle,
    NoiseMeasurement = SingleAxis, // one box, its microphone
    NoiseMeasurementLegacy = BncPlusMicrophone,
    SingleMicrophone = ThreeAxis, // the loader's name for a set-up whose first box is a three-axis one
    Channel1Mic2Accel = TriaxialPlusBncPlusMicrophone,
    AccelerometerMicrophone = ThreeAxisPlusSingle, // the set-up whose second box is a three-axis one (a file loads it back as such)
    VehicleOneAndTwo = BncPlus,
    SEGS = BncPlus
}
