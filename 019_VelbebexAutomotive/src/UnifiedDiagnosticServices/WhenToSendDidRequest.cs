/*
 * Bit flags for the occasions on which a DID request is sent, combined with bitwise OR.
 */
using System;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

[Flags]
public enum WhenToSendDidRequest
{
    None = 0,
    PidSupportCheck = 1 << 0,
    ProberUdsConnectionEstablishment = 1 << 1,
    VinAcquisition = 1 << 2,
    ProberDidRequest = 1 << 3,
    AfterFinishedCodingJob = 1 << 4,
    AfterMode22 = 1 << 5,
    /// <summary>
    /// Always is 1 | 2 | 4 = 7, so it leaves out ProberDidRequest, AfterFinishedCodingJob and
    /// AfterMode22.
    /// </summary>
    Always = PidSupportCheck | ProberUdsConnectionEstablishment | VinAcquisition
}
