/*
 * Holds one table of default box mode, interface and sensor for each set-up, built once in the
 * constructor, and turns the set-up it was given into an ordered list of those defaults. The list
 * builder fetches each entry through the single-lookup method, so both read the same table. The
 * two availability queries build a fresh SensorInterface from the stored converter on each call. A
 * static helper gives the fixed list of sensor orientations.
 */
using System;
using System.Collections.Generic;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using Velbebex.Collections.Generic;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

public class SensorInterfaceManager
{
    private readonly IConverter _converter;
    private readonly SensorSetup _sensorInputMode;
    /// <summary>
    /// Filled only in the constructor. Multiple, TriaxialPlusBncPlusMicrophone and ChangeMode have
    /// no key, so lookups for them return the default value.
    /// </summary>
    private readonly Dictionary<SensorSetup, ModeInterfaceAndSensor> _sensorSetupDefaults;

    internal SensorInterfaceManager(IConverter converter, SensorSetup sensorInputMode, IOemFeatures oemFeatures)
    {
        _converter = converter;
        _sensorInputMode = sensorInputMode;

        // The two three-axis entries take their sensor from oemFeatures, which is read once here,
        // when the manager is built.
        _sensorSetupDefaults = new()
        {
            [SensorSetup.SingleAxis] = new ModeInterfaceAndSensor(NvhBoxMode.X, Dia.Adm_Box_1_X_Sensor, Dia.Adm_Box_1_X_Sensor),
            [SensorSetup.ThreeAxis] = new ModeInterfaceAndSensor(NvhBoxMode.NotSet, Dia.Adm_Box_1_Sensor, oemFeatures.DefaultAccelerometer),
            [SensorSetup.ThreeAxisPlusSingle] = new ModeInterfaceAndSensor(NvhBoxMode.NotSet, Dia.Adm_Box_1_X_Sensor, oemFeatures.DefaultAccelerometer),
            [SensorSetup.BncPlus] = new ModeInterfaceAndSensor(NvhBoxMode.Iepe, Dia.Adm_Box_1_IEPE_1_X, Dia.Adm_Box_1_IEPE_1_X),
            [SensorSetup.BncPlusMicrophone] = new ModeInterfaceAndSensor(NvhBoxMode.Microphone, Dia.Adm_Box_1_Iepe_2_Sensor, Dia.Adm_Box_1_Iepe_2_Sensor),
            [SensorSetup.BncPlusTriaxial] = new ModeInterfaceAndSensor(NvhBoxMode.Iepe, Dia.Adm_Box_1_IEPE_1_X, Dia.Adm_Box_1_IEPE_1_X),
            [SensorSetup.BncPlusTriaxialPlusSingle] = new ModeInterfaceAndSensor(NvhBoxMode.Iepe, Dia.Adm_Box_1_IEPE_1_X, Dia.Adm_Box_1_IEPE_1_X)
        };
    }

    /// <summary>
    ///     Returns a list of default interfaces and sensors based on a <see cref="SensorSetup" />.<br />
    ///     For just a single axis: One channel with IEPE on CH1.<br />
    ///     For 3-axes: Channel 1 = Z-axis Accelerometer, 2=X, 3=Y.<br />
    ///     For single axes+other axes: If single axes, just single axes is returned.
    ///     Otherwise, single axes box is first, followed by X/Y/Z accelerometers.<br />
    ///     For Bnc+ IEPE: BNC+ is set to IEPE.<br />
    /// </summary>
    public List<ModeInterfaceAndSensor> GetDefaultInterfaceAndSensorList(int numberOfBoxes = 0)
    {
        List<ModeInterfaceAndSensor> result = [];
        // Zero means use the default count, which is 2 for ThreeAxisPlusSingle and 1 otherwise.
        // Only the SingleAxis and Multiple branch below uses the count.
        if (numberOfBoxes == 0)
        {
            numberOfBoxes = _sensorInputMode == SensorSetup.ThreeAxisPlusSingle ? 2 : 1;
        }

        // Alias names share their target's value, so Slim, for example, takes the
        // ThreeAxisPlusSingle branch. ChangeMode reaches the default branch and throws.
        switch (_sensorInputMode)
        {
            case SensorSetup.SingleAxis:
            case SensorSetup.Multiple:
                // For example, SingleAxis with numberOfBoxes 3 adds the result of the same
                // single-axis lookup three times.
                for (var i = 0; i < numberOfBoxes; i++)
                {
                    result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(_sensorInputMode));
                }

                break;
            case SensorSetup.ThreeAxis:
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(_sensorInputMode));
                break;
            case SensorSetup.ThreeAxisPlusSingle:
                // The single-axis entry comes first and the three-axis one second, matching the
                // order given in the summary.
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.SingleAxis));
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.ThreeAxis));
                break;
            case SensorSetup.BncPlusTriaxial:
                // Uses the BncPlus key, whose entry holds the same values as the BncPlusTriaxial
                // one.
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.BncPlus));
                break;
            case SensorSetup.BncPlusTriaxialPlusSingle:
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.BncPlusTriaxialPlusSingle));
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.ThreeAxis));
                break;
            case SensorSetup.BncPlusMicrophone:
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.BncPlusMicrophone));
                break;
            // Gives two entries, the BncPlus default and then the microphone default, since this
            // set-up has no key of its own.
            case SensorSetup.TriaxialPlusBncPlusMicrophone:
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.BncPlus));
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.BncPlusMicrophone));
                break;
            case SensorSetup.BncPlus:
                result.AddIfNotNull(GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup.BncPlus));
                break;
            default:
                throw new InvalidOperationException($"Invalid {nameof(SensorSetup)} {_sensorInputMode}");
        }

        return result;
    }

    public List<Interface> GetAvailableInterfaces(NvhBoxMode mode)
    {
        // A new SensorInterface is built on every call from the mode and the shared converter, and
        // nothing is cached here.
        var modeInterface = new SensorInterface(mode, _converter);
        return modeInterface.GetAvailableNvhInterfaceBoxes();
    }

    public List<SensorInput> GetAvailableSensors(NvhBoxMode mode, bool isIepeChannel = false)
    {
        var modeInterface = new SensorInterface(mode, _converter);
        return modeInterface.GetAvailableSensors(isIepeChannel);
    }

    /// <summary>
    ///     Returns a default <see cref="ModeInterfaceAndSensor" /> based on the input mode type.
    /// </summary>
    public ModeInterfaceAndSensor GetDefaultInterfaceAndSensorForSensorSetupMode(SensorSetup sensorInputMode)
    {
        // The TryGetValue result is ignored. On a missing key, result stays the default value of
        // ModeInterfaceAndSensor and is returned as is.
        _sensorSetupDefaults.TryGetValue(sensorInputMode, out ModeInterfaceAndSensor result);
        return result;
    }

    /// <summary>
    /// Returns a new list on each call, in the fixed order ForeAft, Vertical, Lateral, Unspecified.
    /// </summary>
    internal static List<SensorOrientationItem> CreateSensorOrientationItems()
    {
        var result = new List<SensorOrientationItem>();
        result.Add(SensorOrientationItem.Create(SensorOrientation.ForeAft));
        result.Add(SensorOrientationItem.Create(SensorOrientation.Vertical));
        result.Add(SensorOrientationItem.Create(SensorOrientation.Lateral));
        result.Add(SensorOrientationItem.Create(SensorOrientation.Unspecified));
        return result;
    }
}
