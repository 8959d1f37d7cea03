/*
 * Maps a module type read from XML and resolves its IO control and resource references against
 * pools supplied by the caller. Each lookup keeps the pool items whose Eid equals the IdReference
 * of some reference.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

public record ModuleType
{
    [XmlElement("ID")]
    public uint Id { get; init; }

    [XmlElement("SHORT_NAME")]
    public required string ShortName { get; init; }

    [XmlElement("DESCRIPTION")]
    public required string Description { get; init; }

    [XmlElement("RESOURCE_CONFLICT_GROUP")]
    public required ResourceConflictGroup[] ConflictGroups { get; init; }

    [XmlElement("IO_CTRL")]
    public required Reference[] IoControlReferences { get; init; }

    [XmlElement("RESOURCE")]
    public required Reference[] ResourceReferences { get; init; }

    public IEnumerable<IoControl> GetSupportedIoControls(IEnumerable<IoControl> controlPool)
    {
        var ioEids = IoControlReferences.Select(x => x.IdReference);
        // Lazy, so nothing is matched until the caller enumerates. The result keeps pool order,
        // drops references with no matching pool item, and returns every pool item that shares a
        // matching Eid.
        return controlPool.Where(x => ioEids.Contains(x.Eid));
    }

    public IEnumerable<Resource> GetSupportedResources(IEnumerable<Resource> resourcePool)
    {
        var resourceEid = ResourceReferences.Select(x => x.IdReference);
        // Resources are matched by Eid in the same way as IO controls.
        return resourcePool.Where(x => resourceEid.Contains(x.Eid));
    }
}
