/*
 * OBDScan is 0, Square 1, Static 2 and ElectricVehicleViaObd 3. Every later name equals one of
 * these, so None and StaticRpm compare equal to Static, and Analog compares equal to Square.
 */
namespace NoiseVibrationHarshness.Tach;

public enum TachInputType
{
    OBDScan,
    Square,
    Static,
    ElectricVehicleViaObd,

    // the other names the callers give the same four inputs
    OBDIIWidebandSamples = OBDScan,
    VehicleCommunicationInterface = OBDScan,
    Absent = OBDScan,
    UDSWidebandSamples = ElectricVehicleViaObd,
    SquareWave = Square,
    AnalogSignal = Square,
    TachChannel = Square,
    Physical = Square,
    Separate = Square,
    Strobe = Square,
    VciInput = Square,
    StaticRpm = Static,
    Analog = Square,
    Vci = OBDScan,
    VolatgeOrFrequency = Static,
    None = Static
}
