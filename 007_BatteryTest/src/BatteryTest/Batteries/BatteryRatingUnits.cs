namespace BatteryTest.Batteries
{
    /// <summary>
    /// A type representing the different rating units for batteries.
    /// </summary>
    public class BatteryRatingUnits
    {
        /// <summary>
        /// Index of the CCA rating in the list of known rating units.
        /// </summary>
        public const int CCA = 2;

        private string name;
        private double minimumVoltage;
        private int legacyNumber;

        /// <summary>
        /// The name of the battery rating units.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The minimum voltage for this battery under load.
        /// </summary>
        public double MinimumVoltage
        {
            get { return minimumVoltage; }
            set { minimumVoltage = value; }
        }

        /// <summary>
        /// The internal representation of the battery rating units.
        /// </summary>
        public int LegacyNumber
        {
            // LegacyNumber is separate from list position. The "CCA" entry has LegacyNumber 1 but
            // sits at index 2, which is the value of the CCA constant.
            get { return legacyNumber; }
            set { legacyNumber = value; }
        }

        /// <summary>
        /// A string which represents the name.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns null until Name has been set.
            return Name;
        }
    }
}
