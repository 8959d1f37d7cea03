namespace PropshaftBalancing.Controls
{
    public sealed partial class GenericBalancingUI
    {
        /// <summary>
        /// The feature that, when set, leads a configuration chosen from the OEM menu through the setup wizard
        /// (sensors, optical sensor, weights, speed) before balancing starts.
        /// </summary>
        public const string StrobelessSetupTag = "PropshaftBalancingSetupWizard";
    }
}
