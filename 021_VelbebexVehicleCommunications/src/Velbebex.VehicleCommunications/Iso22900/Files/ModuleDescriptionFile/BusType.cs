using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Represents a bus type
/// </summary>
public record BusType : IReferenceItem
{
    /// <summary>
    /// Gets the file's unique identifier
    /// </summary>
    [XmlAttribute("EID")]
    public required string Eid { get; init; }

    /// <summary>
    /// Gets the id
    /// </summary>
    [XmlElement("ID")]
    public uint Id { get; init; }

    /// <summary>
    /// Gets the type's short name
    /// </summary>
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }

    /// <summary>
    /// Gets com param references
    /// </summary>
    [XmlElement("COMPARAM_REF")]
    public required ComParamReference[] ComParam { get; init; }
}
