/*
 * Maps an XML element holding a hex-encoded Service attribute and its Response child elements.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;

public record ExpectedResponse
{
    [XmlAttribute(AttributeName = "Service", DataType = "hexBinary")]
    public byte[] Service { get; init; } = null!;

    /// <summary>
    /// Response elements repeat directly inside this element, with no wrapping array element.
    /// </summary>
    [XmlElement("Response")]
    public Response[] Responses { get; init; } = null!;
}
