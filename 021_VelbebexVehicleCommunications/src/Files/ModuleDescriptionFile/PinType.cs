/*
 * Maps a pin type from XML. Its EID attribute is the key that pin references on a module point to.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

public record PinType : IReferenceItem
{
    [XmlAttribute("EID")]
    public required string Eid { get; init; }

    [XmlElement("ID")]
    public uint ID { get; set; }

    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }
}
