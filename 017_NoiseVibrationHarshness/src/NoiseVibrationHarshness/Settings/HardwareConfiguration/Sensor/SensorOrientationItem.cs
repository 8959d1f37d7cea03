/*
 * Pairs a SensorOrientation with its localized display text and maps each orientation to a bitmap.
 * Create builds an item whose text comes from a shared converter. GetImage is independent of any
 * instance.
 */
namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

using System.Drawing;
using NoiseVibrationHarshness.Properties;

public class SensorOrientationItem(SensorOrientation sensorOrientation, string localizedText)
{
    /// <summary>
    /// A single static converter serves every Create call and is built when the class is first
    /// used.
    /// </summary>
    private static readonly NvhEnumLocalizationConverter sensorOrientationConverter = new NvhEnumLocalizationConverter(typeof(SensorOrientation));

    private SensorOrientation _sensorOrientation = sensorOrientation;
    private string _localizedText = localizedText;

    public SensorOrientation SensorOrientation
    {
        get => _sensorOrientation;
        set => _sensorOrientation = value;
    }

    public string LocalizedText
    {
        get => _localizedText;
        set => _localizedText = value;
    }

    public static SensorOrientationItem Create(SensorOrientation sensorOrientation)
    {
        var localizedText = sensorOrientationConverter.ConvertToString(sensorOrientation);
        return new SensorOrientationItem(sensorOrientation, localizedText);
    }

    public static Image GetImage(SensorOrientation sensorOrientation)
    {
        Image image = null;

        if (sensorOrientation == SensorOrientation.ForeAft)
        {
            image = Images.GetBitmap37();
        }
        else if (sensorOrientation == SensorOrientation.Vertical)
        {
            image = Images.GetBitmap40();
        }
        else if (sensorOrientation == SensorOrientation.Lateral)
        {
            image = Images.GetBitmap38();
        }
        else if (sensorOrientation == SensorOrientation.Unspecified)
        {
            image = Images.GetBitmap39();
        }

        // Stays null for any orientation not matched above, so callers must handle a null image.
        return image;
    }
}
