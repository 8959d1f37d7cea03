/*
 * Maps an element with an unsigned Value attribute and unwrapped ComParameter children that may be
 * absent.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;

public record UniqueResponseIdentifier

{
    [XmlAttribute("Value")]
    public uint Value { get; init; }

    [XmlElement("ComParameter")]
    public ComParameter[]? ComParameters { get; init; }
}
