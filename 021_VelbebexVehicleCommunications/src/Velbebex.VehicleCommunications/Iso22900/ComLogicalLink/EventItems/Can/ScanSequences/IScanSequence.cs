using System.Threading;

namespace Velbebex.VehicleCommunications.Iso22900.Can.ScanSequences;

/// <summary>
/// A scan sequence to determine which scan sequence to use.
/// </summary>
public interface IScanSequence
{
    /// <summary>
    /// Starts the scan sequence to determine the protocol.
    /// </summary>
    /// <param name="pduModule">The PDU Module.</param>
    /// <param name="resourceId">The ID of the resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The CAN link manager of the link used for the protocol detected by the scan sequence.</returns>
    CanLinkManager DetermineProtocol(Module pduModule, uint resourceId, CancellationToken cancellationToken);
}
