/*
 * Extends a PID request with an optional functional request address read from a
 * FunctionalRequestAddress child node. The base constructor parses the service number and PID
 * first, and the address stays null when the child is absent.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii;

public class PidRequestWithOptionalBroadcastAddress : PidRequest
{
    private readonly FunctionalRequestAddress? functionalRequestAddress;

    public PidRequestWithOptionalBroadcastAddress(NamedNode parentNode) : base(parentNode)
    {
        var broadcastAddressNode = parentNode.GetNodeAtPath("FunctionalRequestAddress");
        if (broadcastAddressNode != null)
        {
            functionalRequestAddress = new FunctionalRequestAddress(broadcastAddressNode);
        }
    }

    public FunctionalRequestAddress? FunctionalRequestAddress => functionalRequestAddress;
}
