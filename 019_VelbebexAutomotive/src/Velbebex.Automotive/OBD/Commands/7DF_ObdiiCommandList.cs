/*
 * Holds a list of PID requests and adds operations that act on the whole list: deep copying,
 * resetting failure counters, switching road-speed units, and saving or loading custom PIDs as
 * XML. SaveAsXml writes only the ObdiiCustom entries inside one wrapper element. LoadFromXml
 * clears the list and rebuilds it from every Pid element of type Custom under the given node. It
 * returns error details for nodes that could not be turned into a PID. Requests of other types
 * stay in memory but are never written, so saving and then loading drops them.
 */
using Velbebex.Automotive.OBD.Commands;
using BrivaVik.Units;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Velbebex.Automotive.OBD;

public class ObdiiCommandList : List<IObdiiPidLowerRequest>
{
    public ObdiiCommandList(){}
    /// <summary>
    /// Used only by DeepCopy, so the copy is presized to the current count.
    /// </summary>
    private ObdiiCommandList(int capacity) : base(capacity){}

    public ObdiiCommandList DeepCopy()
    {
        var copyList = new ObdiiCommandList(capacity: Count);
        foreach (var request in this)
        {
            // Each element is replaced by the result of its own DeepCopy rather than added by
            // reference.
            var requestCopy = request.DeepCopy();
            copyList.Add(item: requestCopy);
        }

        return copyList;
    }

    /// <summary>
    /// Returns the same deep copy as DeepCopy, typed as object.
    /// </summary>
    public object Clone() => DeepCopy();

    public void SetFailedResponsesPropertyToZeroForAllCommandObjects()
    {
        foreach (var obdiiPidLowerRequest in this)
        {
            obdiiPidLowerRequest.FailedResponseCount = 0;
        }
    }

    public void SetRoadSpeedUnitsForAllCommandObjects(UnitBase newUnits)
    {
        foreach (var vehicleSpeedPid in this.OfType<ObdiiVehicleSpeed>())
        {
            // Each vehicle-speed PID gets its own Clone of newUnits rather than the passed
            // instance. Every other request type is skipped.
            vehicleSpeedPid.Units = (UnitBase)newUnits.Clone();
        }
    }
    
    public void SaveAsXml(XmlWriter writer, string listElementName, ObdiiPropertySet propertiesToSave)
    {
        writer.WriteStartElement(listElementName);
        
        foreach (var request in this)
        {
            // Only ObdiiCustom requests are written. The wrapper element is still written when
            // none match, giving an empty element.
            if (request is not ObdiiCustom c)
            {
                continue;
            }
     
            c.SaveAsXml(writer, propertiesToSave);
        }
        
        writer.WriteEndElement();
    }

    /// <summary>
    /// Adds commands to the list from the specified node's child nodes.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="propertiesToLoad">The properties to load.</param>
    /// <returns>A collection of any 'ObdiiCustomXmlErrorType' ref. details and properties relating to the problematic XML node.</returns>
    /// <remarks>
    /// Clears any existing contents in the list.
    /// </remarks>
    public ObdiiPidXmlNodeErrorDetails[] LoadFromXml(XmlNode node, ObdiiPropertySet propertiesToLoad)
    {
        ObdiiPidXmlNodeErrorDetails? errorDetails;

        var pidXmlErrorRecords = new List<ObdiiPidXmlNodeErrorDetails>();

        Clear();

        // The ".//" path matches descendants at any depth, not only direct children, and the Type
        // attribute must equal "Custom" exactly.
        XmlNodeList? customPidNodes = node.SelectNodes(".//Pid[@Type=\"Custom\"]");

        if (customPidNodes != null)
        {
            foreach (var xmlNode in customPidNodes.OfType<XmlNode>())
            {
                var customPid = ObdiiCustom.CreateFromXml(node: xmlNode, propertiesToLoad: propertiesToLoad, nodeErrorDetails: out errorDetails);

                if (customPid != null)
                { 
                    Add(item: customPid);
                    continue;
                }

                // A node that yields no PID only records its error details, and loading goes on
                // with the next node.
                pidXmlErrorRecords.Add(item: errorDetails);
            }
        }

        return pidXmlErrorRecords.ToArray();
    }
}
