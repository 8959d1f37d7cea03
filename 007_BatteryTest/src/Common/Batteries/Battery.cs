using BrivaVik.Units;

namespace BatteryTest.Batteries
{
    /// <summary>
    /// A battery's identity is its name alone. Equals and GetHashCode ignore letter case under the
    /// invariant culture, so "AGM" and "agm" are the same key in sets and dictionaries.
    /// </summary>
    public class Battery
    {
        private readonly string _name;

        private static readonly double[,] _temperatureOffset;

        private double _badCell;

        private VoltageStateOfCharge[] _stateOfChargeTable;

        public static double[,] TemperatureOffset => _temperatureOffset;

        static Battery()
        {
            // rows of { battery temperature in degrees C, shift of the state of charge voltages in V }: a cold
            // battery rests at a lower voltage (about 4.4 mV per degree for a 12 V battery)
            _temperatureOffset = new double[,] { { -20.0, -0.20 }, { 0.0, -0.11 }, { 25.0, 0.0 }, { 50.0, 0.11 } };
        }

        public double BadCell
        {
            get => _badCell;
            set => _badCell = value;
        }

        public VoltageStateOfCharge[] StateOfChargeTable
        {
            get => _stateOfChargeTable;
            set => _stateOfChargeTable = value;
        }

        public Battery(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }

        public override bool Equals(object input)
        {
            if (!(input is Battery battery))
            {
                return false;
            }
            return _name.Equals(battery._name, System.StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Uses the same comparer as Equals, so names that differ only in case hash alike.
            return System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(_name);
        }
    }
}
