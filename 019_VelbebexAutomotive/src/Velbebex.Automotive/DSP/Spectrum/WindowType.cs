/*
 * Window choices for spectrum work, each with an XML name and a resource key, and the type is
 * given ResourceEnumTypeConverter.
 */
using QuavoRix.Globalization;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Velbebex.Automotive.DSP.Spectrum;

[TypeConverter(typeof(ResourceEnumTypeConverter))]
public enum WindowType : int
{
    [XmlEnum(Name = nameof(Hann))]
    [ResourceName(nameof(Properties.Resources.Enum_WindowType_Hann))]
    Hann = 0x00,

    /// <summary>
    /// nameof binds both attributes at compile time, so removing the named resource entry breaks
    /// the build.
    /// </summary>
    [XmlEnum(Name = nameof(Rectangle))]
    [ResourceName(nameof(Properties.Resources.Enum_WindowType_Rectangular))]
    Rectangle,

    [XmlEnum(Name = nameof(FlatTop))]
    [ResourceName(nameof(Properties.Resources.Enum_WindowType_Flattop))]
    FlatTop
}
