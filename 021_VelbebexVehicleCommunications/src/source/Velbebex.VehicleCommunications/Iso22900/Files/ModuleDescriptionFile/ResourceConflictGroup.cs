using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Represents an implementation of the <c>RESOURCE_CONFLICT_GROUP</c> element in the plugin file.
/// </summary>
public class ResourceConflictGroup
{
    /// <summary>
    /// References to MDF resources within the current context (eg, a vehicle or repository <see cref="VehicleFile" />
    /// </summary>
    [XmlElement("RESOURCE")]
    public required Reference[] ResourceReferences { get; init; }
}
