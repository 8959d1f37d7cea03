/*
 * Holds one file reference, taken from an element's URI attribute.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.RootDescriptionFile;

public record MvciFile
{
    [XmlAttribute("URI")]
    public required string Uri { get; init; }
}
