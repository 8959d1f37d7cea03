namespace PropshaftBalancing.Analyser
{
    public partial class BalancingValidator
    {
        /// <summary>Smallest swing (V) of the last 1.5 s of a vibration sensor's signal that shows it is fitted and picking up the shaft.</summary>
        private const double V200_ACCEL_THRESHOLD = 0.01;

        /// <summary>The same for a vibration sensor powered by the scope (IEPE), whose signal is smaller.</summary>
        private const double V200_IEPE_ACCEL_THRESHOLD = 0.005;
    }
}
