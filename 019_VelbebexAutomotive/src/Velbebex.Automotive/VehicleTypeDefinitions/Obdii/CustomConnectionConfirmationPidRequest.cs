/*
 * Converts a vehicle-definition confirmation PID request into the ISO 15765 configuration type,
 * copying the enabled flag, service number and PID. The broadcast address comes from the request
 * itself, or from the pass-through connection when the request has none.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii;

public partial class CustomConnectionConfirmationPidRequest : PidRequestWithOptionalBroadcastAddress
{
    private readonly bool enabled;

    public bool Enabled => enabled;

    public Configuration.Iso15765.CustomConnectionConfirmationPidRequest?
        ToAdvancedConfigurationEquivalent(PassThruConnection connection)
    {
        Configuration.Iso15765.CustomConnectionConfirmationPidRequest?
            customConfirmationRequest = null;
        // The request's address wins over the connection's. If both are null, the method returns
        // null rather than a configuration with no address.
        var broadcastAddress = FunctionalRequestAddress ??
            connection.FunctionalRequestAddress;
        if (broadcastAddress != null)
        {
            customConfirmationRequest = new Configuration.Iso15765.CustomConnectionConfirmationPidRequest
            {
                Enabled = Enabled,
                BroadcastAddress = new CanAddress(broadcastAddress),
                ServiceNumber = ServiceNumber,
                Pid = Pid
            };
        }

        return customConfirmationRequest;
    }
}
