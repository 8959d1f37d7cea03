/*
 * Configures a converter for auto-mode captures, optionally triggered from a channel chosen by the
 * model-specific setup. Both public entry points delegate to the private SetUpDevice. It disables
 * all channels and lets InitialisePS4000 or InitialisePS4000A configure and enable channels and
 * return a trigger channel and threshold. It then sets a 62500 rate, 262144 samples and the
 * trigger settings. SetupDevice2 and SetupDevice3 change only the timebase.
 */
using PropshaftBalancing.Properties;
using Velbebex.Devices;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Triggers;
using Velbebex.Common.Dal.Settings;
using BrivaVik.Ranges;

namespace PropshaftBalancing.Device
{
    public static partial class StrobeInitialisation
    {
        /// <summary>
        /// Sets up the device with a suitable staring point. This method will overwrite all settings.
        /// </summary>
        /// <param name="converter">The converter to configure.</param>
        
        public static void SetUpDevice(IConverter converter)
        {
            SetUpDevice(converter, true);
        }

        public static void SetUpDeviceNoTrigger(IConverter converter)
        {
            SetUpDevice(converter, false);
        }

        internal static void SetupDevice2(IConverter e)
        {
            e.TimeBase.Rate = 62500;
            e.TimeBase.Count = 262144;
        }
        internal static void SetupDevice3(IConverter e)
        {
            e.TimeBase.Rate = 62500;
            // 215040 samples at 62500 give 3.44064 s of data, against 4.194304 s for the 262144
            // samples used elsewhere.
            e.TimeBase.Count = 215040;
        }

        static void SetUpDevice(IConverter converter, bool useTrigger)
        {
            IChannel trigger = null;
            // Stays 0.1 when the converter is neither model, since no initialiser then overwrites
            // it.
            double triggerValue = 0.1;
            if (converter == null)
                return;

            try
            {
                converter.DisableAllChannels();

                if (converter is PS4000)
                {
                    var d = (PS4000)converter;
                    trigger = InitialisePS4000(d, out triggerValue);
                }
                else if (converter is PS4000A)
                {
                    var d = (PS4000A)converter;
                    trigger = InitialisePS4000A(d, out triggerValue);
                }

                converter.CaptureMode = CaptureMode.Auto;
                converter.TimeBase.Rate = 62500;
                converter.TimeBase.Count = 262144;
                // Falls back to no trigger when triggering is not wanted or the initialiser
                // returned no channel; the threshold, auto-trigger and direction below are applied
                // in both cases.
                converter.Trigger.Source = (!useTrigger || trigger == null) ? new NoTriggerTriggerSource() : trigger;

                converter.Trigger.Value = triggerValue;
                converter.Trigger.AutoTrigger = 5.0;
                converter.Trigger.Mode = TriggerThresholdDirection.FallingShared;
            }
            catch (ConverterNotFoundException)
            { converter.Close(); }
            catch (ConverterDisconnectedException)
            { converter.Close(); }
        }

        static PS4000.PS4000Channel InitialisePS4000(PS4000 converter, out double triggerValue)
        {
            PS4000.PS4000Channel channel = null, re = null, pst = null;

            // This threshold is reported to the caller whether or not channel C exists.
            triggerValue = 1.5;

            if (converter != null)
            {
                re = converter.ChannelA;
                channel = converter.ChannelB;
                pst = converter.ChannelC;
            }


            if (channel != null)
            {
                channel.Probe = channel.GetBuiltInProbe(Resources.Lanneza.Strings.PROBE_B);

                if (channel.Probe == null)
                    channel.SetInputRangeAndCoupling(new RangeD(2.0, 5.0), ChannelCouplings.DC);
            }

            if (re != null)
            {
                re.Probe = re.GetBuiltInProbe(Resources.Lanneza.Strings.PROBE_B);

                if (re.Probe == null)
                    re.SetInputRangeAndCoupling(new RangeD(2.0, 5.0), ChannelCouplings.DC);
            }

            if (pst != null)
            {
                pst.Probe = pst.GetBuiltInProbe(Resources.Lanneza.Strings.PROBE_D);

                if (pst.Probe == null)
                    pst.SetInputRangeAndCoupling(new RangeD(1.0, 10.0), ChannelCouplings.AC);
            }

            if (channel != null)
                channel.Enable();

            if (re != null)
                re.Enable();

            if (pst != null)
                pst.Enable();

            // Channel C is returned as the trigger source; it is null when the converter or its
            // ChannelC is null, which makes the caller use no trigger.
            return pst;
        }
    }
}
