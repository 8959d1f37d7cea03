/*
 * Reads an MVCI module description XML document into a record and answers which resources a given
 * module can use. Lookups go from a module type to its resource references, then to resources,
 * then to their protocols. A resource counts as supported only when every reference resolves and
 * its protocol has a standard short name that reports itself supported. Both query methods apply
 * the same filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

[XmlRoot("MVCI_MODULE_DESCRIPTION")]
public record ModuleDescriptionFile
{
    [XmlAttribute("FILE_VERSION")]
    public required string FileVersion { get; init; }

    [XmlAttribute("MVCI_PART2_STANDARD_VERSION")]
    public required string MvciStandardVersionPart2 { get; init; }

    [XmlElement("DESCRIPTION")]
    public required string Description { get; init; }

    [XmlElement("SUPPLIER_NAME")]
    public required string SupplierName { get; init; }

    /// <summary>
    /// Each PINTYPE element directly under the root becomes one array entry, with no wrapper
    /// element; the other arrays map the same way.
    /// </summary>
    [XmlElement("PINTYPE")]
    public required PinType[] PinTypes { get; init; }

    [XmlElement("MODULETYPE")]
    public required ModuleType[] ModuleTypes { get; init; }

    [XmlElement("RESOURCE")]
    public required Resource[] Resources { get; init; }

    [XmlElement("PROTOCOL")]
    public required Protocol[] Protocols { get; init; }

    [XmlElement("BUSTYPE")]
    public required BusType[] BusTypes { get; init; }

    [XmlElement("IO_CTRL")]
    public required IoControl[] IoControls { get; init; }

    [XmlElement("COMPARAM")]
    public required ComParam[] CommunicationParameters { get; init; }

    [XmlElement("ERROR_CODE")]
    public required ErrorCode[] ErrorCodes { get; init; }

    /// <summary>
    /// Gets all supported resources for the specified module information.
    /// </summary>
    public IEnumerable<Resource> GetSupportedResources(ModuleInformation moduleInformation)
    {
        // Single throws when no module type or more than one has this id; because this is an
        // iterator, that happens on first enumeration, not at the call.
        var moduleType = ModuleTypes.Single(x => x.Id == moduleInformation.ModuleTypeId);
        foreach (var resourceReference in moduleType.ResourceReferences)
        {
            // References that do not resolve are skipped instead of throwing.
            var resource = resourceReference.FindReferencedItem(Resources);
            if (resource is null)
            {
                continue;
            }

            var protocol = resource.Protocol.FindReferencedItem(Protocols);
            if (protocol is null)
            {
                continue;
            }

            // A protocol without a standard short name is treated as unsupported.
            if (protocol.StandardProtocolShortName is null)
            {
                continue;
            }

            if (!protocol.StandardProtocolShortName.Value.IsSupported())
            {
                continue;
            }

            // Results come lazily, in the module type's reference order.
            yield return resource;
        }
    }

    /// <summary>
    /// This stops at the first resource that passes, and Single runs as soon as the method is
    /// called.
    /// </summary>
    public bool ModuleHasSupportedResource(ModuleInformation moduleInformation)
    {
        var moduleType = ModuleTypes.Single(x => x.Id == moduleInformation.ModuleTypeId);
        foreach (var resourceReference in moduleType.ResourceReferences)
        {
            var resource = resourceReference.FindReferencedItem(Resources);
            if (resource is null)
            {
                continue;
            }

            var protocol = resource.Protocol.FindReferencedItem(Protocols);
            if (protocol is null)
            {
                continue;
            }

            if (protocol.StandardProtocolShortName is null)
            {
                continue;
            }

            if (!protocol.StandardProtocolShortName.Value.IsSupported())
            {
                continue;
            }

            return true;
        }

        // Reached when the module type has no references or none pass.
        return false;
    }
}
