/*
 * Maps one Response element: an enum Type and two hex-encoded byte arrays, Pattern and Mask, all
 * read from attributes.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;

public record Response
{
    [XmlAttribute(AttributeName = "Type")]
    public ResponseType Type { get; init; }

    /// <summary>
    /// Hex text such as "7F01" deserializes to two bytes.
    /// </summary>
    [XmlAttribute(AttributeName = "Pattern", DataType = "hexBinary")]
    public byte[] Pattern { get; init; } = null!;

    [XmlAttribute(AttributeName = "Mask", DataType = "hexBinary")]
    public byte[] Mask { get; init; } = null!;
}
