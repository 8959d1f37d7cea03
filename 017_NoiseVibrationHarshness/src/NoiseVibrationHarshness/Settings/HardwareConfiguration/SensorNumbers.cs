namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

public enum SensorNumbers
{
    ThreeAxisAccelerometer,
    Microphone,
    IEPEMicrophone,
    SingleAxisAccelerometer,
    IEPEAccelerometer,
    TriAxialAccelerometer,
    BncPlusMicrophone
}
