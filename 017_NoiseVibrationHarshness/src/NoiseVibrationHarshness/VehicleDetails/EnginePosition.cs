/*
 * Engine mounting positions. The XmlEnum names match the member names and are the text written to
 * XML, while ResourceName keys the labels.
 */
using System.ComponentModel;
using System.Xml.Serialization;

using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.VehicleDetails;

[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum EnginePosition
{
    [XmlEnum(Name = "Front"), ResourceName("Enum_EnginePosition_Front")]
    Front,

    [XmlEnum(Name = "Mid"), ResourceName("Enum_EnginePosition_Mid")]
    Mid,

    [XmlEnum(Name = "Rear"), ResourceName("Enum_EnginePosition_Rear")]
    Rear
}
