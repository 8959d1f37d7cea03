/*
 * Maps one pin of a module from XML and resolves its pin type through an EID reference.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

public record PinOnModule
{
    [XmlElement("PIN_ON_MODULE")]
    public uint Pin { get; set; }

    [XmlElement("PINTYPE")]
    public required Reference PinTypeReference { get; init; }

    public PinType GetPinType(IEnumerable<PinType> pinTypePool)
    {
        // First throws InvalidOperationException if no pin type has this Eid. If several match,
        // the earliest in the pool wins.
        return pinTypePool.First(x => x.Eid == PinTypeReference.IdReference);
    }
}
