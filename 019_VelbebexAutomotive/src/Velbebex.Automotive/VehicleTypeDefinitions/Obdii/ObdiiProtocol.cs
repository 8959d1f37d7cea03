/*
 * Exposes an OBD-II protocol's settings: whether the connection is confirmed by checking service
 * 01 PID support, further PID requests that also confirm the connection, and PID redirections.
 * Both lists are held in read-only collections, so callers cannot change them through these
 * properties.
 */
using System.Collections.ObjectModel;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitions.General;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii;

public partial class ObdiiProtocol : Protocol
{
    private readonly bool confirmVehicleConnectionByCheckingService01PidSupport;

    private readonly ReadOnlyCollection<CustomConnectionConfirmationPidRequest>
        otherRequestsToConfirmVehicleConnection;

    private readonly ReadOnlyCollection<PidRedirection>
        pidRedirections;

    public bool ConfirmVehicleConnectionByCheckingService01PidSupport =>
        confirmVehicleConnectionByCheckingService01PidSupport;

    public ReadOnlyCollection<CustomConnectionConfirmationPidRequest>
        OtherRequestsToConfirmVehicleConnection => otherRequestsToConfirmVehicleConnection;

    public ReadOnlyCollection<PidRedirection> PidRedirections => pidRedirections;
}
