/*
 * Gathers everything the ATFX export needs about one sensor channel from a hardware configuration
 * entry and that channel's raw sample values. The constructor resolves every derived label once:
 * orientation, the location text from the voltage range, the unit type, the quantity name and
 * description, and the box name. All of these are then read through properties. Only the quantity
 * name and description can be changed after construction.
 */
using AtfxTools;

using AtfxEnums = AtfxTools.AtfxEnums;

namespace NoiseVibrationHarshness.AtfxExport;

public class UngroupedChannelData
{
    private readonly int _nvhBoxIndex;
    private readonly AtfxTools.ComponentData<double> _componentData;
    private readonly AtfxEnums.UnitType unitType;
    private readonly string _nvhBoxName;
    private readonly string _interfaceName;
    private readonly string _sensorName;
    private readonly string? _nvhBoxNotes;
    private readonly string _location;
    private readonly AtfxEnums.Orientation _orientation;
    private readonly Settings.HardwareConfiguration.NvhBoxMode _nvhBoxMode;
    private readonly bool _sensorIsAMicrophone;
    private string? _quantityDescription;
    private string? _quantityName;

    /// <summary>
    /// The order of steps matters because later steps read values set by earlier ones. The
    /// microphone flag must be set before the unit type, the unit type before the quantity strings,
    /// and the box mode before the box name.
    /// </summary>
    public UngroupedChannelData(IEnumerable<double> sensorValues, string componentDataName, Settings.HardwareConfiguration.NvhBoxConfiguration nvhBoxConfiguration, int nvhBoxIndex)
    {
        _nvhBoxIndex = nvhBoxIndex;
        _sensorIsAMicrophone = nvhBoxConfiguration.Sensor.IsMicrophone;
        _interfaceName = nvhBoxConfiguration.Interface.Name;
        _sensorName = nvhBoxConfiguration.Sensor.Name;
        _nvhBoxNotes = nvhBoxConfiguration.Sensor.Notes;
        _nvhBoxMode = nvhBoxConfiguration.NvhBoxMode;
        // Any orientation outside the four listed members throws ArgumentOutOfRangeException, so
        // the constructor fails instead of exporting an unspecified orientation.
        _orientation = nvhBoxConfiguration.Sensor.SensorOrientation switch
        {
            Settings.HardwareConfiguration.Sensor.SensorOrientation.Unspecified => AtfxEnums.Orientation.Unspecified,
            Settings.HardwareConfiguration.Sensor.SensorOrientation.ForeAft => AtfxEnums.Orientation.ForeAft,
            Settings.HardwareConfiguration.Sensor.SensorOrientation.Vertical => AtfxEnums.Orientation.Vertical,
            Settings.HardwareConfiguration.Sensor.SensorOrientation.Lateral => AtfxEnums.Orientation.Lateral,
            _ => throw new ArgumentOutOfRangeException(nameof(nvhBoxConfiguration.Sensor.SensorOrientation), nvhBoxConfiguration.Sensor.SensorOrientation, null)
        };
        _location = GetLocation(nvhBoxConfiguration.VoltageRange);
        // A microphone gives sound_pressure and any other sensor gives acceleration. The two
        // quantity strings below are chosen from this result.
        unitType = SensorIsAMicrophone ? AtfxEnums.UnitType.sound_pressure : AtfxEnums.UnitType.acceleration;
        QuantityName = UnitType == AtfxEnums.UnitType.sound_pressure ? "microphones" : "accelerometers";
        QuantityDescription = UnitType == AtfxEnums.UnitType.sound_pressure ? "calibrated sound pressure" : "acceleration";
        // The name is chosen from the box mode. For example, ThreeAxis gives
        // "ThreeSingleAxisNvhBoxes", and an unlisted mode throws.
        _nvhBoxName = NvhBoxNvhBoxMode switch
        {
            Settings.HardwareConfiguration.NvhBoxMode.SingleAxis => "SingleAxisNvhBox",
            Settings.HardwareConfiguration.NvhBoxMode.ThreeAxis => "ThreeSingleAxisNvhBoxes",
            Settings.HardwareConfiguration.NvhBoxMode.TriAxial => "TriAxialNvhBox",
            Settings.HardwareConfiguration.NvhBoxMode.BncPlusMicrophone => "BncPlusMicrophone",
            _ => throw new ArgumentOutOfRangeException(nameof(NvhBoxNvhBoxMode), "unhandled")
        };
        // The raw sample values are wrapped last, under the given component data name.
        _componentData = AtfxTools.ComponentData.Create(componentDataName, sensorValues);
    }

    public int NvhBoxIndex => _nvhBoxIndex;
    public ComponentData<double> ComponentData => _componentData;
    public AtfxEnums.UnitType UnitType => unitType;
    public string NvhBoxName => _nvhBoxName;
    public string InterfaceName => _interfaceName;
    public string SensorName => _sensorName;
    public string? NvhBoxNotes => _nvhBoxNotes;
    public string Location => _location;
    public AtfxEnums.Orientation Orientation => _orientation;
    public Settings.HardwareConfiguration.NvhBoxMode NvhBoxNvhBoxMode => _nvhBoxMode;
    public bool SensorIsAMicrophone => _sensorIsAMicrophone;

    /// <summary>
    /// This setter and the one below it are public, so callers can replace the text chosen in the
    /// constructor.
    /// </summary>
    public string? QuantityDescription { get => _quantityDescription; set => _quantityDescription = value; }
    public string? QuantityName { get => _quantityName; set => _quantityName = value; }

    /// <summary>
    /// Indexes 0 and 1 map to "Auto" and "Highest", and indexes 2 to 5 map to fixed millivolt
    /// labels; for example, index 4 gives "1000mV". Any other index falls back to the voltage
    /// range's own Text.
    /// </summary>
    private static string GetLocation(MelnoZa.Common.Interfaces.IVoltageRange voltageRange) =>
        voltageRange.Index == 0 ? "Auto" :
        voltageRange.Index == 1 ? "Highest" :
        voltageRange.Index switch
        {
            2 => "4000mV",
            3 => "2000mV",
            4 => "1000mV",
            5 => "200mV",
            _ => voltageRange.Text,
        };
}
