/*
 * Four end ratios numbered 0 to 3 in declared order, so reordering the members changes the
 * numbers.
 */
namespace NoiseVibrationHarshness.VehicleDetails;

public enum EndRatioIndexes
{
    FinalDrive1To4,
    FinalDrive5To6,
    TransferRatio,
    RearDiffRatio
}
