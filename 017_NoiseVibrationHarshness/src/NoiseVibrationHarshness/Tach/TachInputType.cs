namespace NoiseVibrationHarshness.Tach;

public enum TachInputType
{
    OBDScan,
    Square,
    Static,
    ElectricVehicleViaObd
}
