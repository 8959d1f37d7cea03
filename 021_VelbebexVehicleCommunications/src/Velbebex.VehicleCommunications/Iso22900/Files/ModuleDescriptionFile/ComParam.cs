using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Represents a com param
/// </summary>
public record ComParam : IReferenceItem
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
    /// Gets the param's short name
    /// </summary>
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }

    /// <summary>
    /// Gets the data type
    /// </summary>
    [XmlElement("DATA_TYPE")]
    public required string DataType { get; init; }

    /// <summary>
    /// Gets the default value
    /// </summary>
    [XmlElement("DEFAULT_VALUE")]
    public required string DefaultValue { get; init; }

    /// <summary>
    /// Gets the class
    /// </summary>
    [XmlElement("CLASS")]
    public required string Class { get; init; }

    /// <summary>
    /// Gets the layer
    /// </summary>
    [XmlElement("LAYER")]
    public required string Layer { get; init; }
}
