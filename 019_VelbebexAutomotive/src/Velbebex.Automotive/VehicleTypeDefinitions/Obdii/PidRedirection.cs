/*
 * Reads a PID redirection from a definition node as a pair: an Actual request, which may carry its
 * own broadcast address, and a Standard request. ToAdvancedConfigurationEquivalent turns the pair
 * into an ISO 15765 redirection, taking the broadcast address from the Actual request or else from
 * the pass-through connection.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii;

public class PidRedirection
{
    private readonly PidRequestWithOptionalBroadcastAddress actualTransmittedPidRequest;
    private readonly PidRequest standardPidRequest;

    public PidRedirection(NamedNode parentNode)
    {
        // Either child node may be missing, in which case the matching field is left unset.
        var actualTransmittedPidRequestNode = parentNode.GetNodeAtPath("Actual");
        var standardPidRequestNode = parentNode.GetNodeAtPath("Standard");

        if (actualTransmittedPidRequestNode != null)
        {
            actualTransmittedPidRequest = new PidRequestWithOptionalBroadcastAddress(actualTransmittedPidRequestNode);
        }

        if (standardPidRequestNode != null)
        {
            standardPidRequest = new PidRequest(standardPidRequestNode);
        }
    }

    public PidRequestWithOptionalBroadcastAddress ActualTransmittedPidRequest => actualTransmittedPidRequest;

    public PidRequest StandardPidRequest => standardPidRequest;

    public PidRequestRedirection? ToAdvancedConfigurationEquivalent(PassThruConnection connection)
    {
        PidRequestRedirection? providedPidRedirection = null;
        // The Actual request's own address takes precedence over the connection's. With neither
        // address present, the method returns null instead of a redirection.
        var broadcastAddress = ActualTransmittedPidRequest.FunctionalRequestAddress ??
                               connection.FunctionalRequestAddress;
        if (broadcastAddress != null)
        {
            // Service number and PID are copied field by field into the configuration types, and
            // the chosen address is wrapped in a CanAddress.
            providedPidRedirection = new PidRequestRedirection
            {
                ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress
                {
                    ServiceNumber = ActualTransmittedPidRequest.ServiceNumber,
                    Pid = ActualTransmittedPidRequest.Pid,
                    BroadcastAddress = new CanAddress(broadcastAddress)
                },
                StandardPidRequest = new Configuration.Iso15765.PidRequest
                {
                    ServiceNumber = StandardPidRequest.ServiceNumber,
                    Pid = StandardPidRequest.Pid
                }
            };
        }

        return providedPidRedirection;
    }
}
