/*
 * Filter kinds, each serialized to XML under its own member name.
 */
using System.Xml.Serialization;

namespace Velbebex.Automotive.DSP.FilterController;

public enum Filter
{
    /// <summary>
    /// nameof binds each XML name to its member name, so renaming a member changes the serialized
    /// text, and XML written before the rename no longer maps to it.
    /// </summary>
    [XmlEnum(Name = nameof(Filter.None))]
    None = 0x00,

    [XmlEnum(Name = nameof(Filter.LowPass))]
    LowPass,

    [XmlEnum(Name = nameof(Filter.HighPass))]
    HighPass,

    [XmlEnum(Name = nameof(Filter.BandReject))]
    BandReject,

    [XmlEnum(Name = nameof(Filter.BandPass))]
    BandPass
}
