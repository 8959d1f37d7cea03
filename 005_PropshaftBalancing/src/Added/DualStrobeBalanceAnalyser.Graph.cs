using PropshaftBalancing.Analyser.Common;

namespace PropshaftBalancing.Analyser.Strobe
{
    // What the second polar graph shows of the dual-plane analyser: the vector of the second plane.
    public sealed partial class DualStrobeBalanceAnalyser : IDualStrobeBalanceAnalyser
    {
        /// <summary>The magnitude of the second plane's vector of the latest capture.</summary>
        public double PerformedAmplitude => LiveVector(CurrentPhasePoints2)?.Magnitude ?? 0;

        /// <summary>The phase of the second plane's vector of the latest capture, in radians.</summary>
        public double PerformedPhase => LiveVector(CurrentPhasePoints2)?.Phase ?? 0;

        protected override void OnResultsChanged()
        {
            base.OnResultsChanged();
            OnPropertyChanged(nameof(PerformedAmplitude));
            OnPropertyChanged(nameof(PerformedPhase));
        }
    }
}
