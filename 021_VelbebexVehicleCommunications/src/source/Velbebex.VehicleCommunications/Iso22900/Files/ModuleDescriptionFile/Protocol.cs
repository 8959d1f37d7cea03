using System.Globalization;
using System.Xml.Serialization;
using QuavoRix;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Represents a protocol supported by a resource
/// </summary>
public record Protocol : IReferenceItem
{
    /// <summary>
    /// The unique response identifier of a parameter that no response has been assigned to yet.
    /// </summary>
    public const uint NonSpecific = uint.MaxValue;

    /// <summary>
    /// Gets the unique Eid of this protocol, which can be referenced by a <see cref="Reference" />
    /// </summary>
    [XmlAttribute("EID")]
    public required string Eid { get; init; }
    /// <summary>
    /// Numeric protocol ID
    /// </summary>
    [XmlElement("ID")]
    public uint Id { get; init; }
    /// <summary>
    /// Short name for the protocol, e.g. ISO15765. Some are defined in the specification but they are not predefined by identifier ranges.
    /// </summary>
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }
    /// <summary>
    /// Contains references to ComParam sets that are supported by this protocol.
    /// </summary>
    [XmlElement("COMPARAM_REF")]
    public required ComParamReference[] ComParamReferences { get; init; }

    private StandardProtocolShortName? standardProtocolShortName;
    /// <summary>
    /// Gets or sets the short name of the <see cref="Protocol" />, as an enumeration value.
    /// </summary>
    [XmlIgnore]
    public StandardProtocolShortName? StandardProtocolShortName
    {
        get
        {
            // A null result is never stored, so a ShortName that maps to no
            // StandardProtocolShortName is parsed again on every read; only a successful match is
            // cached.
            if (!standardProtocolShortName.HasValue)
            {
                // ShortName is init-only, so a cached value stays consistent with the ShortName
                // this instance was built with.
                standardProtocolShortName = EnumTools.FromString<StandardProtocolShortName>(this.ShortName);
            }

            return standardProtocolShortName;
        }
    }

    /// <summary>
    /// Indicates whether the supported protocol is supported by VELBEBEX
    /// </summary>
    [XmlIgnore]
    public bool Supported => (this.StandardProtocolShortName is not null) && this.StandardProtocolShortName.Value.IsSupported();

    /// <inheritdoc />
    public override string ToString()
    {
        if (this.StandardProtocolShortName is null)
        {
            // Protocols outside StandardProtocolShortName fall back to the raw short name, so
            // every protocol still prints something.
            return this.ShortName;
        }

        // Uses the current UI culture, so the text differs between locales; the raw ShortName is
        // kept in parentheses, e.g. "<localized description> (ISO15765)".
        return $"{this.StandardProtocolShortName.Value.ToLocalizedDescription(CultureInfo.CurrentCulture)} ({this.ShortName})";
    }
}
