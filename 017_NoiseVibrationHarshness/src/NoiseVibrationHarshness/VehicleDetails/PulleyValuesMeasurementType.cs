/*
 * Whether pulley values are given as diameters or speeds. The XmlEnum text matches each member
 * name, and ResourceName keys each label.
 */
using System.ComponentModel;
using System.Xml.Serialization;

using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.VehicleDetails;

[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum PulleyValuesMeasurementType
{
    [XmlEnum(Name = "Diameter"), ResourceName("Enum_PulleyValuesMeasurementType_Diameter")]
    Diameter,

    [XmlEnum(Name = "Speed"), ResourceName("Enum_PulleyValuesMeasurementType_Speed")]
    Speed
}
