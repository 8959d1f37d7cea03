namespace CylinderCompression.Analyser
{
    using BrivaVik.Units;

    /// <summary>
    /// One compression event found in the cranking voltage: when it happened and how deep the
    /// voltage dipped from the peak before it.
    /// </summary>
    public struct CylinderEvent
    {
        public Time Time { get; set; }

        public Voltage VoltageDiff { get; set; }
    }
}
