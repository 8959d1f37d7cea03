namespace NoiseVibrationHarshness.Tach;

public enum VciConnectedState
{
    Disconnected,
    NotConnected = Disconnected,
    Connecting,
    Connected,
    Unknown,

    // the speeds come from the vehicle interface, or the static speed is used
    Streaming = Connected,
    /// <summary>
    /// StaticRpm is 4 and has its own value, unlike Streaming, which equals Connected.
    /// </summary>
    StaticRpm
}
