/*
 * Reads WorldManufacturer elements under Library/Vehicles from XML into
 * WorldManufacturerIdentifier objects, appends them to one shared static list, and looks entries
 * up by WMI with a linear scan. Loading again adds to the list without clearing earlier entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Velbebex.Automotive.Vin.Database;

public static class VinLibrary
{
    private static readonly List<WorldManufacturerIdentifier> vehicles = new List<WorldManufacturerIdentifier>();

    public static void LoadLibrary(Stream fileStream)
    {
        XmlDocument vinDataLibrary = new XmlDocument();
        // If the XML is malformed, Load throws before anything is added to the list.
        vinDataLibrary.Load(fileStream);
        LoadLibrary(vinDataLibrary);
    }

    public static void LoadLibrary(XmlDocument document)
    {
        vehicles.AddRange(ParseVehicleSignals(document));
    }


    public static WorldManufacturerIdentifier GetVehicle(string worldManufacturerIdentifier)
    {
        foreach (var thisVehicle in vehicles)
        {
            // Returns the first match in load order, so an earlier-loaded duplicate WMI wins; null
            // if none matches.
            if (thisVehicle.Wmi == worldManufacturerIdentifier)
            {
                return thisVehicle;
            }
        }

        return null;
    }

    private static List<WorldManufacturerIdentifier> ParseVehicleSignals(XmlDocument doc)
    {
        XmlNodeList worldManufacturerNodes = GetVehicleBaseNode(doc);
        List<WorldManufacturerIdentifier> vehicles = new List<WorldManufacturerIdentifier>();

        if (worldManufacturerNodes != null)
        {
            foreach (XmlElement thisNode in worldManufacturerNodes)
            {
                vehicles.Add(WorldManufacturerIdentifier.LoadXML(thisNode));
            }
        }

        return vehicles;
    }

    private static XmlNodeList GetVehicleBaseNode(XmlNode node)
    {
        // A missing Library/Vehicles path yields null, which ParseVehicleSignals turns into an
        // empty list rather than an error.
        XmlNode libraryVehiclesNode = node.SelectSingleNode("Library/Vehicles");

        if (libraryVehiclesNode != null)
        {
            return libraryVehiclesNode.SelectNodes("WorldManufacturer");
        }

        return null;
    }
}
