/*
 * Drive layouts with fixed numbers 0 to 4. Each XML name equals its member name, except UnDefined,
 * which is written as "None".
 */
using System.ComponentModel;
using System.Xml.Serialization;
using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.Vibrations;

[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum TransmissionDriveType
{
    [XmlEnum(Name = "FrontWheelDrive"), ResourceName("Enum_TransmissionDriveType_FrontWheelDrive")]
    FrontWheelDrive = 0,

    [XmlEnum(Name = "RearWheelDrive"), ResourceName("Enum_TransmissionDriveType_RearWheelDrive")]
    RearWheelDrive = 1,

    [XmlEnum(Name = "FourWheelDrive"), ResourceName("Enum_TransmissionDriveType_FourWheelDrive")]
    FourWheelDrive = 2,

    [XmlEnum(Name = "AllWheelDrive"), ResourceName("Enum_TransmissionDriveType_AllWheelDrive")]
    AllWheelDrive = 3,

    /// <summary>
    /// Only UnDefined carries ExcludeFromSelectors, and its resource key ends in Undefined.
    /// </summary>
    [XmlEnum(Name = "None"), ResourceName("Enum_TransmissionDriveType_Undefined"), ExcludeFromSelectors]
    UnDefined = 4
}
