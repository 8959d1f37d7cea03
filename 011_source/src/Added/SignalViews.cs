namespace CylinderCompression.Controls
{
    /// <summary>
    /// What the compression signal view shows: the captured cranking voltage, the compression signal
    /// (with the pressure sensor when used) or the filtered signal with the peaks found in it.
    /// </summary>
    public enum SignalViews
    {
        Raw = 0,
        RpmView = Raw,
        PressureVoltage = 1,
        CompressionView = PressureVoltage,
        Ignition = 2,
        PressureView = Ignition,
    }
}
