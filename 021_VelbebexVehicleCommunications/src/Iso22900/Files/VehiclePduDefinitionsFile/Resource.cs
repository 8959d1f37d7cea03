/*
 * Maps an XML element carrying a Guid-typed Id attribute and a Name attribute.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;

public record Resource
{
    [XmlAttribute("Id")]
    public Guid Id { get; init; }

    [XmlAttribute("Name")]
    public string Name { get; init; } = null!;
}
