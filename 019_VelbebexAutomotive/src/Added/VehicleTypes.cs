using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions
{
    /// <summary>
    /// The vehicle type definitions: the root category of the categories (<c>VehicleCategory</c> elements) and vehicle
    /// types (<c>VehicleType</c> elements, or <c>Vehicle</c> elements whose <c>VehicleType</c> refers to a definition in
    /// the document imported from), each named by its <c>Name</c> element.
    /// </summary>
    public class VehicleTypes : VehicleCategory
    {
        private VehicleTypes(NamedNode rootNode, VehicleTypesAndCategories content)
            : base(rootNode, rootNode.Name, content.GetVehicleTypes(), content.GetCategories())
        {
        }

        /// <summary>Loads the vehicle type definitions from XML, taking the texts of the given language.</summary>
        public static VehicleTypes Load(Stream xmlToLoad, Stream? xmlToImportFrom = null, string languageToLoad = "en-US")
        {
            NamedNode root = VehicleTypesXmlReader.LoadVehicleTypes(xmlToLoad, xmlToImportFrom, languageToLoad);
            return new VehicleTypes(root, ReadContent(root));
        }

        private static VehicleTypesAndCategories ReadContent(NamedNode parent)
        {
            var vehicleTypes = new List<VehicleType>();
            var categories = new List<VehicleCategory>();
            foreach (NamedNode child in parent.ChildNodes.Where(static node => node is not NodeWithValue))
            {
                switch (child.Name)
                {
                    case "VehicleCategory":
                        VehicleTypesAndCategories content = ReadContent(child);
                        categories.Add(new VehicleCategory(child, NameOf(child), content.GetVehicleTypes(), content.GetCategories()));
                        break;
                    case "VehicleType":
                    case "Vehicle":
                        vehicleTypes.Add(new VehicleType(child, NameOf(child)));
                        break;
                }
            }

            return new VehicleTypesAndCategories(vehicleTypes.ToArray(), categories.ToArray());
        }

        private static string NameOf(NamedNode node) =>
            node.ChildNodes.GetNodeValue("Name") ??
            throw new VehicleTypeDefinitionInvalidException($"\"{node.Name}\" element without a \"Name\"");
    }
}
