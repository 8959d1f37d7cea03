/*
 * Configures a converter for a single, untriggered capture of NumSamples samples at SampleRate.
 * SetupDevice disables all channels and hands PS4000 and PS4000A devices to their model-specific
 * channel setup. It then applies the capture mode, timebase and a no-trigger source.
 * ConverterNotFoundException and ConverterDisconnectedException close the converter instead of
 * propagating.
 */
using System;
using PropshaftBalancing.Properties;
using Velbebex.Devices;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Triggers;
using Velbebex.Common.Dal.Settings;
using BrivaVik.Ranges;

namespace PropshaftBalancing.Device
{
    public static partial class NoPhaseInitialisation
    {
        /// <summary>
		/// Sample rate expected by caller.
		/// </summary>
		public const int SampleRate = 62500;

		/// <summary>
		/// Number of samples expected by caller.
		/// </summary>
		public const int NumSamples = 1 << 18;

        public static void SetupDevice(IConverter converter)
        {
            if (converter == null)
                return;

            try
            {
                converter.DisableAllChannels();

                if (converter is PS4000)
                {
                    var d = converter as PS4000;
                    InitialisePS4000(d);
                }
                else if (converter is PS4000A)
                {
                    var d = converter as PS4000A;
                    InitialisePS4000A(d);
                }

                converter.CaptureMode = CaptureMode.Single;
                // The rate is raised to its upper limit before Count is set and only lowered to
                // SampleRate afterwards, so Count is applied at the high rate; with the constants
                // the capture spans 262144 / 62500 ≈ 4.19 s.
                converter.TimeBase.Rate = converter.TimeBase.RateLimits.High;
                converter.TimeBase.Count = NumSamples;
                converter.TimeBase.Rate = SampleRate;
                converter.Trigger.Source = new NoTriggerTriggerSource();
            }
            catch (ConverterNotFoundException)
            { converter.Close(); }
            catch (ConverterDisconnectedException)
            { converter.Close(); }
        }

        static void InitialisePS4000(PS4000 d)
        {
            // Despite the name b, the second channel configured is ChannelC; either may be null
            // and is then skipped.
            IChannel a = d.ChannelA, b = d.ChannelC;

            if (a != null)
            {
                a.Probe = a.GetBuiltInProbe(Resources.Lanneza.Strings.PROBE_B);

                if (a.Probe == null)
                    a.SetInputRangeAndCoupling(new RangeD(2.0, 5.0), ChannelCouplings.DC);
            }

            if (b != null)
            {
                b.Probe = b.GetBuiltInProbe(Resources.Lanneza.Strings.PROBE_A);
                // Channel C's range is set whether or not a probe was found: 1–10 without one,
                // 0.1–50 with one, AC in both cases.
                b.SetInputRangeAndCoupling(
                    (b.Probe == null) ? new RangeD(1.0, 10.0) : new RangeD(0.1, 50.0),
                    ChannelCouplings.AC
                    );
            }

            if (a != null)
                a.Enable();

            if (b != null)
                b.Enable();
        }
    }
}
