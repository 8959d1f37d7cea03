/*
 * Holds the outcome of one balancing run as an immutable record: the pass flags, the imbalance
 * vectors before and after, the two thresholds and the chosen weight placement, all set at
 * construction.
 */
using Velbebex.Automotive.DSP;
using PropshaftBalancing.WeightPlacement;

namespace PropshaftBalancing.Printing;

/// <summary>
/// Record equality compares each property through its type's default equality comparer.
/// </summary>
public record BalancingPrintResult
{
    public required bool Passed { get; init; }
    public required bool NoBalanceRequired { get; init; }
    public required Vector OriginalImbalanceVector { get; init; }
    public required Vector FinalImbalanceVector { get; init; }
    public required double InbalanceHighThresh { get; init; }
    public required string WeightPlacementDescription { get; init; }
    public required double InbalanceLowThresh { get; init; }
    public required IWeightPlacement WeightPlacement { get; init; }
}
