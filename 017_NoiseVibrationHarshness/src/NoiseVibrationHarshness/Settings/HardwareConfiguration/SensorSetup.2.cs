namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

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
    BncPlus
}
