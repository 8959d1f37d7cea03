using System.Collections.Generic;
using BrivaVik.Ranges;
using MelnoZa.Common;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Triggers;
using ProbeNames = PropshaftBalancing.Properties.Resources.Lanneza.Strings;

namespace PropshaftBalancing.Device
{
    public static partial class StrobeInitialisation
    {
        /// <summary>Sets the scope up to show the optical sensor's signal (free running), if it can be.</summary>
        public static void TryInitOpto(IConverter converter)
        {
            TryInit(converter, SetUpDeviceNoTrigger);
        }

        /// <summary>Sets the scope up to measure the speed (triggered on the strobe), if it can be.</summary>
        public static void TryInitRpm(IConverter converter)
        {
            TryInit(converter, SetUpDevice);
        }

        private static void TryInit(IConverter converter, System.Action<IConverter> setUp)
        {
            if (converter == null)
                return;

            try
            {
                converter.StopCapture();
                setUp(converter);
                converter.StartCapture();
            }
            catch (ConverterException e)
            {
                Velbebex.Common.Tracer.WriteExceptionAsInfo(e, true);
            }
        }

        /// <summary>
        /// As for the PS4000: channels A and B take the vibration sensors, channel C the optical sensor that
        /// triggers the capture.
        /// </summary>
        static IChannel InitialisePS4000A(PS4000A converter, out double triggerValue)
        {
            IReadOnlyList<IChannel> channels = converter.Channels();
            IChannel re = channels.Count > 0 ? channels[0] : null;
            IChannel channel = channels.Count > 1 ? channels[1] : null;
            IChannel pst = channels.Count > 2 ? channels[2] : null;

            triggerValue = 1.5;

            foreach (IChannel vibration in new[] { channel, re })
            {
                if (vibration == null)
                    continue;

                vibration.Probe = vibration.GetBuiltInProbe(ProbeNames.PROBE_B);
                if (vibration.Probe == null)
                    vibration.SetInputRangeAndCoupling(new RangeD(2.0, 5.0), ChannelCouplings.DC);
                vibration.Enable();
            }

            if (pst != null)
            {
                pst.Probe = pst.GetBuiltInProbe(ProbeNames.PROBE_D);
                if (pst.Probe == null)
                    pst.SetInputRangeAndCoupling(new RangeD(1.0, 10.0), ChannelCouplings.AC);
                pst.Enable();
            }

            return pst;
        }
    }
}
