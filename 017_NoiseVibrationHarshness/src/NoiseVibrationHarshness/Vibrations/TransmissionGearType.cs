/*
 * Gearbox kinds with explicit numbers 0 to 3, and XML text equal to each member name. Renaming a
 * member alone changes neither the stored number nor the XML text.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.Vibrations;

[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum TransmissionGearType
{
    [XmlEnum(Name = "Automatic"), ResourceName("Enum_TransmissionGearType_Automatic")]
    Automatic = 0,

    [XmlEnum(Name = "Manual"), ResourceName("Enum_TransmissionGearType_Manual")]
    Manual = 1,

    [XmlEnum(Name = "CVT"), ResourceName("Enum_TransmissionGearType_CVT")]
    CVT = 2,

    [XmlEnum(Name = "Hybrid"), ResourceName("Enum_TransmissionGearType_Hybrid")]
    Hybrid = 3
}
