/*
 * Prepares the scope for a starter and battery capture and starts it. ConnectCapture sets up the
 * channels, trigger and time base: A reads battery voltage, B reads current through the nested
 * clamp probe, and C and D read voltage if the device has them. The capture streams with no
 * trigger at 2000 Hz. Start does not configure channels itself; it relies on ConnectCapture having
 * run, then resets the analysis state and starts the capture. It also shows a progress window and
 * enables the timer whose ticks drive the analysis.
 */
using BatteryTest.Properties;
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Probes;
using Velbebex.Devices.Triggers;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Windows.Forms;

#pragma warning disable CS0618 // IConverter.Channel: the drivers' own property

sealed partial class RealtimeCaptureController
{
    // ////////////////////////////////////////////////////////////////////////
    // Capture set-up: channel A battery voltage, channel B the current clamp,
    // channels C and D the starter's positive terminal and the ground path
    // (extended drop), streamed without trigger at full rate.
    // ////////////////////////////////////////////////////////////////////////

    public void ConnectCapture()
    {
        // Returns early with no converter or while a capture runs, so the settings of a running
        // capture are left alone.
        if (converter == null || IsRunning())
        {
            return;
        }

        try
        {
            // Any capture still running on the device is stopped before its channels are
            // reconfigured.
            if (converter.State != DeviceStates.Idle)
            {
                converter.StopCapture();
            }
            // Starts from every channel disabled, so only the channels enabled below take part.
            converter.DisableAllChannels();

            var channels = converter.Channel;
            // Channel A reads voltage directly, with no probe, at ±50 V DC.
            channels[0].Probe = null;
            channels[0].SetInputRangeAndCoupling(new RangeD(-VoltageRange, VoltageRange), ChannelCouplings.DC);
            channels[0].Enable();
            // Channel B gets the clamp probe, which turns its volts into amps; its range is given
            // in amps.
            channels[1].Probe = new CurrentClamp();
            channels[1].SetInputRangeAndCoupling(new RangeD(-CurrentRange, CurrentRange), ChannelCouplings.DC);
            channels[1].Enable();
            // Channels C and D are set up only where the device has them; a two-channel device
            // captures A and B alone.
            for (int i = 2; i < 4 && i < channels.Count; i++)
            {
                channels[i].Probe = null;
                channels[i].SetInputRangeAndCoupling(new RangeD(-VoltageRange, VoltageRange), ChannelCouplings.DC);
                channels[i].Enable();
            }

            converter.Trigger.Source = new NoTriggerTriggerSource();
            converter.CaptureMode = CaptureMode.Streaming;
            // Sample count: 2000 Hz × 120 s = 240000, lowered to the time base's own count limit
            // when that is smaller.
            converter.TimeBase.Set(SampleRate, (long)Math.Min(SampleRate * LongestCapture, converter.TimeBase.CountLimits.High));
            converter.TimeBase.Aggregation = 1;
            trigger.Interval = TickInterval;
        }
        catch (ConverterException exception)
        {
            // A driver error is only traced; the form is still told the running state below.
            Tracer.WriteExceptionAsWarning(exception, true);
        }

        form.RunningChanged(IsRunning(), IsDeviceActive());
    }

    private void Start()
    {
        if (converter == null || IsRunning())
        {
            return;
        }

        // Clears the last run's primary and secondary signals and its two extra signals.
        SetPrimarySignal(null);
        SetSecondarySignal(null);
        SetExtraSignals(new Signal1[2]);
        // The analysis restarts at waiting for level, with every tracked position back at Origin.
        stage = Stage.WaitForLevel;
        target = Origin;
        dropPosition = Origin;
        peakPosition = Origin;
        previous = Origin;
        form.ClearResult();

        try
        {
            converter.TimeBase.Aggregation = 1;
            converter.StartCapture();
        }
        catch (ConverterException exception)
        {
            // On failure the error is traced and shown, and the controller is never marked
            // running, so the timer stays off.
            Tracer.WriteExceptionAsWarning(exception, true);
            form.OnMessage(this, new MessageEventArgs(exception.Message));
            return;
        }
        // Marked running only once StartCapture has returned without error.
        SetRunning(true);

        // Disposes any earlier indicator first; pressing Cancel processes the samples captured so
        // far.
        indicator?.Dispose();
        indicator = new IndicatorForm { Message = Resources.ResourceText003() };
        indicator.Cancel += (sender, e) => ProcessSamples();
        indicator.Show(form);

        // The timer is enabled last, once the indicator exists.
        trigger.Enabled = true;
        form.RunningChanged(IsRunning(), true);
    }

    /// <summary>A current clamp of 1 mV per ampere on a voltage input.</summary>
    private sealed class CurrentClamp : IProbe
    {
        public string Name => "Current clamp";

        /// <summary>
        /// Scales the signal in place by 1000 (1 mV becomes 1 A), labels it as current and returns
        /// the same object.
        /// </summary>
        public Signal ConvertI(Signal signal)
        {
            signal.Scale(AmpsPerVolt);
            signal.UnitY = StaticUnits.Current;
            return signal;
        }

        /// <summary>
        /// For example, ±0.5 V becomes ±500 A; InvConvert divides to go the other way.
        /// </summary>
        public RangeD Convert(RangeD range) => new RangeD(range.Low * AmpsPerVolt, range.High * AmpsPerVolt);

        public RangeD InvConvert(RangeD range) => new RangeD(range.Low / AmpsPerVolt, range.High / AmpsPerVolt);
    }

    private const double SampleRate = 2000;          // Hz (the drivers stream at intervals in microseconds)
    private const double LongestCapture = 120;       // s
    private const double VoltageRange = 50;          // V, both 12 V and 24 V systems
    private const double CurrentRange = 1000;        // A
    private const double AmpsPerVolt = 1000;
    private const int TickInterval = 100;            // ms
}
