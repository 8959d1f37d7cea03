/*
 * Sets up a PS4000A for balancing without phase. The first channel gets the vibration probe and
 * the third the optical probe, each looked up among the scope's built-in probes by name, and both
 * are enabled.
 */
using System.Collections.Generic;
using BrivaVik.Ranges;
using MelnoZa.Common;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using ProbeNames = PropshaftBalancing.Properties.Resources.Lanneza.Strings;

namespace PropshaftBalancing.Device
{
    public static partial class NoPhaseInitialisation
    {
        /// <summary>As for the PS4000: channel A takes the vibration sensor, channel C the optical sensor.</summary>
        static void InitialisePS4000A(PS4000A d)
        {
            IReadOnlyList<IChannel> channels = d.Channels();
            IChannel a = channels.Count > 0 ? channels[0] : null;
            // The third channel (C); a scope with fewer channels leaves this null and it is
            // skipped.
            IChannel b = channels.Count > 2 ? channels[2] : null;

            if (a != null)
            {
                a.Probe = a.GetBuiltInProbe(ProbeNames.PROBE_B);
                // The fixed DC range is set only when no built-in probe matched.
                if (a.Probe == null)
                    a.SetInputRangeAndCoupling(new RangeD(2.0, 5.0), ChannelCouplings.DC);
                a.Enable();
            }

            if (b != null)
            {
                b.Probe = b.GetBuiltInProbe(ProbeNames.PROBE_A);
                // Coupling is AC either way, and the range depends on whether a built-in probe
                // matched.
                b.SetInputRangeAndCoupling(b.Probe == null ? new RangeD(1.0, 10.0) : new RangeD(0.1, 50.0), ChannelCouplings.AC);
                b.Enable();
            }
        }
    }
}
