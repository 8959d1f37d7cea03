/*
 * Describes one API entry as child XML elements: its name, description and supplier, plus three
 * file references.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.RootDescriptionFile;

public record MvciPduApi
{
    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }

    [XmlElement("DESCRIPTION")]
    public required string Description { get; init; }

    [XmlElement("SUPPLIER_NAME")]
    public required string SupplierName { get; init; }

    /// <summary>
    /// All three file properties share the MvciFile type, so each element's path is read from its
    /// URI attribute rather than its text.
    /// </summary>
    [XmlElement("LIBRARY_FILE")]
    public required MvciFile LibraryFile { get; init; }

    [XmlElement("MODULE_DESCRIPTION_FILE")]
    public required MvciFile ModuleDescriptionFile { get; init; }

    [XmlElement("CABLE_DESCRIPTION_FILE")]
    public required MvciFile CableDescriptionFile { get; init; }
}
