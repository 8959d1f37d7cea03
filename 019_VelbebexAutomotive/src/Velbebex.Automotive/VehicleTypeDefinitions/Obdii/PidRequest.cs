/*
 * Reads an OBD-II service number and PID from a definition node's children, parsing each with
 * TryParseHexOrDecimal. A missing ServiceNumber defaults to 1, while a missing Pid or any
 * unparsable value throws VehicleTypeDefinitionInvalidException naming the node.
 */
using System.Runtime.CompilerServices;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Numerics;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii;

public class PidRequest
{
    private readonly int serviceNumber;
    private readonly int pid;

    public PidRequest(NamedNode parentNode)
    {
        var childNodes = parentNode.ChildNodes;

        var serviceNumberNodeValue = childNodes.GetNodeValue("ServiceNumber");
        // For example, a node with no ServiceNumber child gives 1, so a definition listing only a
        // Pid becomes a service 01 request.
        if (serviceNumberNodeValue == null)
        {
            serviceNumber = 1;
        }
        else if (serviceNumberNodeValue.TryParseHexOrDecimal(out int serviceNumberValue))
        {
            serviceNumber = serviceNumberValue;
        }
        else
        {
            throw new VehicleTypeDefinitionInvalidException(
                $"Invalid \"ServiceNumber\" Node value: {serviceNumberNodeValue} (in Node \"{parentNode.Name}\")");
        }

        var pidNodeValue = childNodes.GetNodeValue("Pid");
        // Pid has no default, unlike ServiceNumber, so leaving it out is an error.
        if (pidNodeValue == null)
        {
            throw new VehicleTypeDefinitionInvalidException($"Node \"{parentNode.Name}\"" +
                                                            " missing required \"Pid\" property");
        }

        if (pidNodeValue.TryParseHexOrDecimal(out int pidValue))
        {
            pid = pidValue;
        }
        else
        {
            // The message is built piece by piece; 26 is only the builder's starting capacity,
            // which grows as the value and node name are appended.
            var handler4 = new System.Text.StringBuilder(26);
            handler4.Append("Invalid \"Pid\" Node value: ");
            handler4.Append(pidNodeValue);
            handler4.Append(" (in Node \"");
            handler4.Append(parentNode.Name);
            handler4.Append("\")");
            throw new VehicleTypeDefinitionInvalidException(handler4.ToString());
        }
    }

    public int ServiceNumber => serviceNumber;

    public int Pid => pid;
}
