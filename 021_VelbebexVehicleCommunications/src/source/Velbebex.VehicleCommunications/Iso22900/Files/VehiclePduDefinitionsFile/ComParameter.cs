/*
 * Holds a name and value pair read from XML attributes. XmlSerializer leaves either one null when
 * its attribute is missing.
 */
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile
{
    public record ComParameter
    {
        [XmlAttribute("Name")]
        public string Name { get; init; }

        [XmlAttribute("Value")]
        public string Value { get; init; }
    }
}
