/*
 * Read-only result object that pairs a J2534Protocol with a PassThruError. Before storing both
 * values, the constructor writes one Tracer info line naming the protocol, or noting that it is
 * null. A null protocol is logged but still accepted.
 */
using Velbebex.Common;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    public class J2534VciProtocolConnection
    {
        private readonly J2534Protocol protocol;
        private readonly PassThruError error;

        public J2534VciProtocolConnection(J2534Protocol protocol, PassThruError error)
        {
            // Null is not rejected here; it only changes the trace text, and construction carries
            // on.
            if (protocol == null)
            {
                Tracer.WriteInfo(
                    $"{nameof(J2534Protocol)} === null! Nothing to trace",
                    "",
                    J2534Conversions.EnterExitLoggingEnabled,
                    J2534Conversions.LoggingEnabled,
                    caller_name: nameof(J2534VciProtocolConnection),
                    "Velbebex.Automotive",
                    J2534Conversions.sbcSourceId);
            }
            else
            {
                // In this branch protocol is already known to be non-null, so the conditional
                // always yields protocol.Name.
                Tracer.WriteInfo(
                    $"{nameof(J2534Protocol.Name)} === {(protocol is not null ? protocol.Name : null)}",
                    "",
                    J2534Conversions.EnterExitLoggingEnabled,
                    J2534Conversions.LoggingEnabled,
                    caller_name: nameof(J2534VciProtocolConnection),
                    "Velbebex.Automotive",
                    J2534Conversions.sbcSourceId);
            }

            // Both fields are assigned after whichever branch ran, so Protocol can return null and
            // Error is stored without any check.
            this.protocol = protocol;
            this.error = error;
        }

        public J2534Protocol Protocol => this.protocol;

        public PassThruError Error => this.error;
    }
}
