/*
 * Describes one vehicle as XML: Id, Name and Resource are attributes, and each DataDefinition
 * child element becomes one entry of DataDefinitions.
 */
using System;
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile
{
    public record Vehicle
    {
        [XmlAttribute("Id")]
        public Guid Id { get; init; }

        [XmlAttribute("Name")]
        public string Name { get; init; }

        [XmlAttribute("Resource")]
        public Guid Resource { get; init; }

        [XmlElement("DataDefinition")]
        public DataDefinition[] DataDefinitions { get; set; }

        /// <summary>
        /// Each new instance starts with a fresh random Id and an empty Name rather than null.
        /// </summary>
        public Vehicle() { Id = Guid.NewGuid(); Name = string.Empty; }
    }
}
