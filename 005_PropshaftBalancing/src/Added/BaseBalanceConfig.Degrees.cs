namespace PropshaftBalancing.Config
{
    public partial class BaseBalanceConfig : IHasDesiredDegrees
    {
        private double desiredDegrees;
        private double tolerance;

        /// <summary>The angle the weight should be placed at, in degrees, shown as a marker on the polar graph.</summary>
        public double DesiredDegrees
        {
            get { return desiredDegrees; }
            set
            {
                if (value.Equals(desiredDegrees))
                    return;
                desiredDegrees = value;
                OnPropertyChanged("DesiredDegrees");
            }
        }

        /// <summary>The tolerance round <see cref="DesiredDegrees"/>, in degrees.</summary>
        public double Tolerance
        {
            get { return tolerance; }
            set
            {
                if (value.Equals(tolerance))
                    return;
                tolerance = value;
                OnPropertyChanged("Tolerance");
            }
        }
    }
}

namespace PropshaftBalancing.Config.Interfaces
{
    public partial class CalibrateConfig : IHasDesiredDegrees
    {
        public double DesiredDegrees => (config as IHasDesiredDegrees)?.DesiredDegrees ?? 0;

        public double Tolerance => (config as IHasDesiredDegrees)?.Tolerance ?? 0;
    }
}
