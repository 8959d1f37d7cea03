using System.ComponentModel;

namespace PropshaftBalancing.Config.Interfaces
{
    /// <summary>
    /// Common configuration properties shared by all balance analyser variants.
    /// </summary>
    public interface IBalanceConfig : INotifyPropertyChanged
    {
        string Description { get; set; }
        /// <summary>
        /// Read-only on this interface, unlike the other settings.
        /// </summary>
        WeightStyle WeightStyle { get; }
        double[] AvailableWeights { get; set; }
        double TrialWeight { get; set; }
        int DesiredRPM { get; set; }
        int DesiredRPMRange { get; set; }
        int NumberOfCaptures { get; set; }
        /// <summary>
        /// The Inbalance spelling is part of the contract, so renaming breaks every implementer.
        /// </summary>
        double InbalanceLowThresh { get; set; }
        double InbalanceHighThresh { get; set; }
        ImbalanceMagUnit MagUnit { get; set; }
        ImbalanceAngleUnit AngleUnit { get; set; }
        double Diameter { get; set; }
        double Circumference { get; set; }
        NumberingDirection NumberingDirection { get; set; }
        bool ShowDirectionOfRotation { get; set; }
    }

    /// <summary>
    /// Configuration properties specific to nut placement balancing mode.
    /// </summary>
    public interface INutPlacementBalanceConfig : IBalanceConfig
    {
        int NumberOfPositions { get; set; }
        int StartNumber { get; set; }
        bool SplitWeights { get; set; }
        int MaxNumberOfNutsToStack { get; set; }
    }

    /// <summary>
    /// Configuration properties specific to free weight balancing mode.
    /// </summary>
    public interface IFreeWeightBalanceConfig : IBalanceConfig
    {
        /// <summary>
        /// Declared again here rather than on IBalanceConfig, so only the nut and free-weight
        /// configs carry it.
        /// </summary>
        int MaxNumberOfNutsToStack { get; set; }
    }

    /// <summary>
    /// Configuration properties specific to strobe balancing mode.
    /// </summary>
    public interface IStrobeBalanceConfig : IBalanceConfig
    {
        /// <summary>
        /// Only strobe configs carry this offset.
        /// </summary>
        double LightPhaseOffset { get; set; }
    }
}
