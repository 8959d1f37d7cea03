using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Provides the definition for a device I/O control operation.
/// </summary>
public record IoControl : IReferenceItem
{
    /// <inheritdoc cref="IReferenceItem.Eid"/>
    [XmlAttribute("EID")]
    public required string Eid { get; init; }

    /// <summary>
    /// Gets the unique identifier of the IO control operation. This will be used
    /// when reading and writing <see cref="Iso22900.ModuleFiles.IoControlValue"/>.
    /// </summary>
    [XmlElement("ID")]
    public uint Id { get; init; }

    /// <summary>
    /// Gets a name that identifies the IO control operation. It may be used to determine
    /// the function of the IO control.
    /// </summary>
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }
}
