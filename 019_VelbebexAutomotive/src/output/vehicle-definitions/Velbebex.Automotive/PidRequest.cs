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
            var handler4 = new DefaultInterpolatedStringHandler(26, 4);
            handler4.AppendLiteral("Invalid \"Pid\" Node value: ");
            handler4.AppendFormatted(pidNodeValue);
            handler4.AppendLiteral(" (in Node \"");
            handler4.AppendFormatted(parentNode.Name);
            handler4.AppendLiteral("\")");
            throw new VehicleTypeDefinitionInvalidException(handler4.ToStringAndClear());
        }
    }

    public int ServiceNumber => serviceNumber;

    public int Pid => pid;
}
