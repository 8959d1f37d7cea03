/*
 * Three acceleration units. XmlEnum fixes the text written to XML, so renaming a member leaves
 * existing files readable. ResourceName keys each unit's localized label.
 */
using System.ComponentModel;
using System.Xml.Serialization;

using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.AnalyserUnit;

[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum AccelerationUnitType
{
    [XmlEnum(Name = "G"), ResourceName("AccelerationUnitType_G")]
    G,

    [XmlEnum(Name = "DbG"), ResourceName("AccelerationUnitType_DbG")]
    DbG,

    [XmlEnum(Name = "Ms2"), ResourceName("AccelerationUnitType_Ms2")]
    Ms2,
}
