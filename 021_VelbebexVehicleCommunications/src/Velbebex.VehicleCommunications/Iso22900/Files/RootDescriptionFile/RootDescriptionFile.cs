/*
 * Maps an MVCI_PDU_API_ROOT XML document to a version attribute plus its API entries.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.RootDescriptionFile;

[XmlRoot("MVCI_PDU_API_ROOT")]
public record RootDescriptionFile
{
    [XmlAttribute("MVCI_PART2_STANDARD_VERSION")]
    public required string StandardVersion { get; init; }

    /// <summary>
    /// Each MVCI_PDU_API element sitting directly under the root becomes one array item, with no
    /// wrapping element.
    /// </summary>
    [XmlElement("MVCI_PDU_API")]
    public required MvciPduApi[] Api { get; init; }
}
