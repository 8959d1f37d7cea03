using System.Collections.Generic;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;

namespace Velbebex.VehicleCommunications.Iso22900.Can.Protocols;

/// <summary>
/// Describes the parameter identifiers and responses of one ISO 15031-5 protocol.
/// </summary>
public interface IIso22900Protocol
{
    /// <summary>
    /// Gets the name of the protocol.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets all the ISO 15031-5 parameter identifiers for this protocol.
    /// </summary>
    IDictionary<AcceptanceId, IParameterIdentifier> ParameterIdentifiers { get; }

    /// <summary>
    /// Gets all the expected responses for a service.
    /// </summary>
    /// <param name="service">The service to find the response for.</param>
    /// <param name="uniqueResponseIds">An array of the unique response ID that need to be found.</param>
    /// <returns>The response data.</returns>
    IEnumerable<ResponseData> GetExpectedResponsesForService(
        byte service,
        uint[] uniqueResponseIds);
}
