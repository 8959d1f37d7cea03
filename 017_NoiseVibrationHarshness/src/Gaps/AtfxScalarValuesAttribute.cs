namespace NoiseVibrationHarshness.AtfxExport;

/// <summary>
/// The names, descriptions and unit symbols of the scalar measurements an NVH recording writes to an ATFX file
/// (time, engine speed, road speed, gear and the vibration channels).
/// </summary>
internal static class AtfxScalarValuesAttribute
{
    public const string TimeId = "Time";
    public const string TimeDescription = "Time since the start of the recording";

    public const string RpmId = "EngineSpeed";
    public const string RpmStandardDescription = "Engine speed";
    public const string RpmCustomDescription = "Engine speed (OBD-II PID 0x0C)";
    public const string RpmCustomFormula = "((A * 256) + B) / 4";

    public const string RoadSpeedId = "VehicleSpeed";
    public const string RoadSpeedStandardDescription = "Vehicle speed";
    public const string RoadSpeedCustomDescription = "Vehicle speed (OBD-II PID 0x0D)";
    public const string RoadSpeedCustomFormula = "A";

    public const string GearId = "Gear";
    public const string GearPositionStandardDescription = "Gear position";

    public const string VibrationChannelRecordedPrefix = "Vibration channel ";

    public const string RpmUnitsSymbol = "rpm";
    public const string KelvinSymbol = "K";
    public const string FahrenheitSymbol = "°F";
    public const string PascalsSymbol = "Pa";
    public const string PasSymbol = "Pa·s";
    public const string MphSymbol = "mph";
    public const string KmhSymbol = "km/h";
}
