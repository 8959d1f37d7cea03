using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.CableDescriptionFile;

/// <summary>
/// Eid is read from an XML attribute while the other members come from child elements; a missing ID
/// element leaves Id at 0.
/// </summary>
public record DlcType
{
    /// <summary>
    ///     DLC identifier, e.g. A.
    /// </summary>
    [XmlAttribute("EID")]
    public required string Eid { get; init; }

    /// <summary>
    ///     DLC identifier, e.g. 201.
    /// </summary>
    [XmlElement("ID")]
    public uint Id { get; init; }

    /// <summary>
    ///     DLC label, e.g. A.
    /// </summary>
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }

    /// <summary>
    ///     DLC description, e.g. SAE J1962-A.
    /// </summary>
    [XmlElement("DESCRIPTION")]
    public required string Description { get; init; }
}
