namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

public enum SensorNumbers
{
    /// <summary>
    /// Members count up from zero in order, so inserting one renumbers every member after it.
    /// </summary>
    ThreeAxisAccelerometer,
    Microphone,
    IEPEMicrophone,
    SingleAxisAccelerometer,
    IEPEAccelerometer,
    TriAxialAccelerometer,
    BncPlusMicrophone,

    // the TA-144 microphone and its cable
    CableTa144
}
