/*
 * Root of the vehicle PDU definitions XML, with resources, logical links, expected responses and
 * vehicle categories each under its own wrapper element. FindVehicle searches the categories for a
 * vehicle by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile
{
    public record VehiclePduDefinitions
    {
        [XmlArray("Resources")]
        public Resource[] Resources { get; init; }

        [XmlArray("ComLogicalLinks")]
        public ComLogicalLink[] ComLogicalLinks { get; init; }

        [XmlArray("ExpectedResponses")]
        public ExpectedResponse[] ExpectedResponses { get; init; }

        [XmlArray("VehicleCategories")]
        public Category[] VehicleCategories { get; init; }

        /// <summary>
        /// Walks the categories in array order and returns the first vehicle whose Id matches, so a
        /// duplicate Id in a later category is never reached. Returns null when nothing matches or
        /// when there are no categories.
        /// </summary>
        public Vehicle FindVehicle(Guid id)
        {
            if (VehicleCategories is null)
                return null;
            for (int index = 0; index < VehicleCategories.Length; ++index)
            {
                Vehicle vehicle;
                Vehicle[] vehicles = VehicleCategories[index].Vehicles;
                // A category with no vehicle array is skipped instead of failing the search.
                if (vehicles is null)
                {
                    vehicle = null;
                }
                else
                {
                    Func<Vehicle, bool> predicate = x => x.Id == id;
                    vehicle = ((IEnumerable<Vehicle>)vehicles).FirstOrDefault(predicate);
                }
                Vehicle nullable = vehicle;
                if (nullable != null)
                    return nullable;
            }
            return null;
        }
    }
}
