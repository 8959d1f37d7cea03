using System.Xml.Serialization;
using Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

namespace Velbebex.VehicleCommunications.Iso22900.Files.CableDescriptionFile;

/// <summary>
///     A cable description file (CDF): the cables a module can use and how they map the vehicle connector to the module.
/// </summary>
[XmlRoot("MVCI_CABLE_DESCRIPTION")]
public record CableDescriptionFile
{
    [XmlAttribute("FILE_VERSION")]
    public required string FileVersion { get; init; }

    [XmlAttribute("MVCI_PART2_STANDARD_VERSION")]
    public required string MvciStandardVersionPart2 { get; init; }

    [XmlElement("DESCRIPTION")]
    public required string Description { get; init; }

    [XmlElement("SUPPLIER_NAME")]
    public required string SupplierName { get; init; }

    [XmlElement("DLCTYPE")]
    public required DlcType[] DlcTypes { get; init; }

    [XmlElement("CABLE")]
    public required Cable[] Cables { get; init; }
}

/// <summary>
///     A cable, with its vehicle connector type and its pin mapping.
/// </summary>
public record Cable
{
    [XmlElement("ID")]
    public uint Id { get; init; }

    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }

    [XmlElement("DLCTYPE")]
    public required Reference DlcType { get; init; }

    [XmlElement("MAPPING")]
    public required Mapping[] Mappings { get; init; }
}
