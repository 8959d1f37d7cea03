namespace CylinderBalance
{
    /// <summary>
    /// The kind of signal the cylinder balance analyser reads: the battery voltage ripple (events found in the
    /// raw voltage) or the crank sensor (engine speed from the crank teeth).
    /// </summary>
    public enum InputSignal
    {
        EventSignalRawVoltage,
        EngineSpeedSignalCrankPulse,
        Battery = EventSignalRawVoltage,
        CrankSensor = EngineSpeedSignalCrankPulse
    }
}
