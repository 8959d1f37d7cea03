/*
 * Describes one requested data item as XmlSerializer fills it from attributes. Service and
 * Identifier are read as hexBinary, so the text "0902" becomes the bytes 0x09, 0x02.
 */
using System;
using System.Xml.Serialization;
using Velbebex.VehicleCommunications.Iso22900.Can;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile
{
    public record DataDefinition
    {
        [XmlAttribute("AcceptanceId")]
        public AcceptanceId AcceptanceId { get; init; }

        [XmlAttribute("ComLogicalLink")]
        public Guid ComLogicalLink { get; init; }

        [XmlAttribute(AttributeName = "Service", DataType = "hexBinary")]
        public byte[] Service { get; init; }

        [XmlAttribute(AttributeName = "Identifier", DataType = "hexBinary")]
        public byte[] Identifier { get; init; }

        [XmlAttribute("DataSize")]
        public int DataSize { get; init; }

        /// <summary>
        /// A missing ScalingFormula attribute leaves this empty rather than null, unlike Service
        /// and Identifier.
        /// </summary>
        [XmlAttribute("ScalingFormula")]
        public string ScalingFormula { get; init; } = string.Empty;

        [XmlAttribute("UniqueResponseIdentifier")]
        public uint UniqueResponseIdentifier { get; init; }
    }
}
