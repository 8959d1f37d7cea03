namespace NoiseVibrationHarshness.Tach;

public enum VciConnectedState
{
    Disconnected,
    Connecting,
    Connected,
    Unknown
}
