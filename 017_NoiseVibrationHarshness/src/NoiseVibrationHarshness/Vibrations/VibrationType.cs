/*
 * Values 0 to 5 count up plainly, while the rest are single bits from 8 upward. CustomVibration is
 * 1024 | 512 = 1536.
 */
namespace NoiseVibrationHarshness.Vibrations;

public enum VibrationType
{
    None = 0,
    WheelVibration = 1,

    EngineSpeed = 2,

    FrontWheelVibration = 3,

    AxleVibration = 4,

    RearWheelVibration = 5,

    PropshaftVibration = 1 << 3,

    WaterPumpPulley = 1 << 4,
    AlternatorPully = 1 << 5,
    PowerSteeringPump = 1 << 6,
    ACPumpPully = 1 << 7,
    Unknown = 1 << 8,
    UserDefined = 1 << 9,

    CustomPulley = 1 << 10,
    CustomVibration = CustomPulley | UserDefined
}
