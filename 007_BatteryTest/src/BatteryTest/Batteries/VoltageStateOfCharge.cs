namespace BatteryTest.Batteries
{
    /// <summary>
    /// A structure representing each state in a battery rating tests.
    /// </summary>
    public struct VoltageStateOfCharge
    {
        /// <summary>
        /// Initialize the structure from a voltage and a state of charge.
        /// </summary>
        /// <param name="voltage"></param>
        /// <param name="stateOfCharge"></param>
        public VoltageStateOfCharge(double voltage, double stateOfCharge)
        {
            // This is a value type. Assigning it to a variable copies it, so editing the copy
            // leaves the original entry unchanged.
            this.StateOfCharge = stateOfCharge;
            this.Voltage = voltage;
        }

        /// <summary>
        /// The state of charge, as a percentage from 0 to 100.
        /// </summary>
        public double StateOfCharge;

        /// <summary>
        /// The voltage for this state of charge, in volts.
        /// </summary>
        public double Voltage;
    }
}
