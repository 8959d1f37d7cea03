using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Represents a module's error code for an error that may occur when reading/writing device I/O data.
/// </summary>
/// <remarks>
/// Instances of <see cref="ErrorCode"/> should be equatable by value (i.e. two instances are equal
/// if all their members have equal values).
/// </remarks>
public record ErrorCode
{
    /// <summary>
    /// Gets the unique error code.
    /// </summary>
    [XmlElement("ID")]
    public uint Id { get; init; }

    /// <summary>
    /// Gets a short name for the error.
    /// </summary>
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }

    /// <summary>
    /// Gets the description of the error.
    /// </summary>
    [XmlElement("DESCRIPTION")]
    public required string Description { get; init; }
}
