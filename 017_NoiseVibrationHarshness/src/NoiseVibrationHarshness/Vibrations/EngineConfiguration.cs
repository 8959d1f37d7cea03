/*
 * Engine cylinder layouts with explicit numbers. Value 1 has no name, so (EngineConfiguration)1 is
 * not a defined value. XML and JSON both write "None", "Inline", "VType" and "Flat", so
 * VConfiguration is stored as "VType".
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.Vibrations;

[Serializable]
[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum EngineConfiguration
{
    [XmlEnum(Name = "None"), ResourceName("Enum_EngineConfiguration_None"), JsonStringEnumMemberName("None")]
    None,

    [XmlEnum(Name = "Inline"), ResourceName("Enum_EngineConfiguration_Inline"), JsonStringEnumMemberName("Inline")]
    Inline = 2,

    [XmlEnum(Name = "VType"), ResourceName("Enum_EngineConfiguration_Vtype"), JsonStringEnumMemberName("VType")]
    VConfiguration = 3,

    [XmlEnum(Name = "Flat"), ResourceName("Enum_EngineConfiguration_Flat"), JsonStringEnumMemberName("Flat")]
    Flat = 4
}
