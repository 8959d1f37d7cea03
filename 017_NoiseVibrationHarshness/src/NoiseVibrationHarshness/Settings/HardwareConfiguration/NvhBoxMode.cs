namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

public enum NvhBoxMode
{
    SingleAxis,
    ThreeAxis,
    TriAxial,

    BncPlusMicrophone
}
