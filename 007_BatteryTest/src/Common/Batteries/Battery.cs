using BrivaVik.Units;

namespace BatteryTest.Batteries
{
    public class Battery
    {
        private readonly string _name;

        private static readonly double[,] _temperatureOffset;

        private double _badCell;

        private VoltageStateOfCharge[] _stateOfChargeTable;

        public static double[,] TemperatureOffset => _temperatureOffset;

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
            return System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(_name);
        }
    }
}
