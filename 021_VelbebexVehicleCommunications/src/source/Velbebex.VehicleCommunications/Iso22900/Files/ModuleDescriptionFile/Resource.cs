using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Represents an implemenention of the ISO22900 <c>RESOURCE</c> element. Defines a vehicle resource.
/// </summary>
public record Resource : IReferenceItem
{
    /// <inheritdoc/>
    [XmlAttribute("EID")]
    public required string Eid { get; init; }
    /// <summary>
    /// Gets the unique numerical identifier of this resource
    /// </summary>
    [XmlElement("ID")]
    public uint Id { get; init; }
    /// <summary>
    /// Gets the short name identifier of this resource. Used by repository files to reference this resource.
    /// </summary>
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }
    /// <summary>
    /// Describe, in a more human-readable format, what this resource is
    /// </summary>
    [XmlElement("DESCRIPTION")]
    public required string Description { get; init; }
    /// <summary>
    /// Pins on this <see cref="Resource" /> that are populated with a vehicle bus.
    /// </summary>
    [XmlElement("PIN_ON_MODULE")]
    public required PinOnModule[] PinsOnModule { get; init; }
    /// <summary>
    /// Reference ID of the only vehicle bus type supported by this <see cref="Resource" />
    /// </summary>
    [XmlElement("BUSTYPE")]
    public required Reference BusType { get; init; }
    /// <summary>
    /// Reference ID of the only protocol supported by this <see cref="Resource" />
    /// </summary>
    [XmlElement("PROTOCOL")]
    public required Reference Protocol { get; init; }

    /// <inheritdoc />
    public override string ToString()
    {
        // A resource with ShortName "A" and Description "B" renders as "A - B". A null Description
        // becomes empty text, giving "A - ".
        return $"{this.ShortName} - {this.Description}";
    }
}
