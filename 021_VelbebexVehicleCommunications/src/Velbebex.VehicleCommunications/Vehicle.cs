/*
 * Classes mapped to XML elements and attributes for vehicle definitions. A Category carries an id,
 * a name and its vehicles, and a ComLogicalLink carries communication parameters and a response
 * identifier table.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;

public class Category
{
    [XmlAttribute("Id")]
    public Guid Id
    {
        get;
        init;
    } = Guid.NewGuid();

    [XmlAttribute("Name")]
    public string Name { get; init; } = "Root";

    [XmlElement("Vehicle")]
    public Vehicle[] Vehicles
    {
        get;
        init;
    } = [];
}

public record ComLogicalLink
{
    [XmlAttribute("Id")]
    public Guid Id { get; init; }

    /// <summary>
    /// These arrays have no default, so they stay null when never assigned.
    /// </summary>
    [XmlArray("ComParameters")]
    public ComParameter[] ComParameters { get; init; }

    [XmlArray("UniqueResponseIdentifierTable")]
    public UniqueResponseIdentifier[] UniqueResponseIdentifierTable { get; init; }
}
