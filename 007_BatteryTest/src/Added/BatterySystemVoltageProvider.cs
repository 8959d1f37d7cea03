namespace BatteryTest.Batteries
{
    /// <summary>
    /// The system voltage the battery tables are written for.
    /// </summary>
    public static class BatterySystemVoltageProvider
    {
        /// <summary>Volts of the system the state of charge tables hold (a 24 V system is two such batteries).</summary>
        public const int BasicVoltage = 12;
    }
}
