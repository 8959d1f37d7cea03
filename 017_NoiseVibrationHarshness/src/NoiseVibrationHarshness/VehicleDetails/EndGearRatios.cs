namespace NoiseVibrationHarshness.VehicleDetails;

/// <summary>
/// Vehicle end gear and drivetrain ratios.
/// </summary>
public record EndGearRatios(
    double FinalDrive1to4,
    double FinalDrive5to6,
    double TransferRatio,
    double DifferentialRatio);
