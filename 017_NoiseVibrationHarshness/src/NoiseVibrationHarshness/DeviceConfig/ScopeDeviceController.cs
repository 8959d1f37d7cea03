/*
 * Stops capture on a controller's scope device, rebuilds its channels from a
 * DeviceSetUpParameters, then sets trigger, timebase and capture mode before restarting.
 * ConfigureDevice drives the sequence: RPM channels go to SetUpRpmChannel, and other active
 * channels get the built-in vibration-sensor probe. Both paths first try ReuseExistingProbe, which
 * sets the input range from a connected probe's reported name. SetUpSampleInterval and
 * SetUpSampleCount check requested values against the device's timebase limits and throw
 * DeviceSetupException when they fall outside. All methods share the controller's ScopeDevice,
 * which DoRequiredCleanUp closes and sets to null when the converter is missing or disconnected.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Probes;
using static Velbebex.Devices.PS4000.PS4000Channel;
using Velbebex.Devices.Triggers;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Numerics;
using BrivaVik.Ranges;
using System;
using System.Linq;
using TorleLia;

namespace NoiseVibrationHarshness.DeviceConfig;

public static class ScopeDeviceController
{
    internal static void ConfigureDevice(CaptureController c, DeviceSetUpParameters deviceSetUpParameters)
    {
        // Capture is stopped first and only restarted at the end of the try block, so every early
        // return or uncaught exception leaves the device stopped.
        c.Stop();

        Tracer.WriteInfo($"SetUpDevice() {c.ScopeDevice}");
        if (c.ScopeDevice is null)
        {
            return;
        }

        try
        {
            // Every channel is disabled up front and only active channels are re-enabled in the
            // loop below, so channels not marked active stay off.
            c.ScopeDevice.DisableAllChannels();

            ScopeChannelIndex[] scopeChannelIndexes = deviceSetUpParameters.GetActiveChannelIndexes();
            // With no active channel the method returns here, with all channels disabled and
            // sampling not restarted.
            if (scopeChannelIndexes.Length == 0)
            {
                return;
            }

            c.UpdateVibrationChannels(scopeChannelIndexes);

            foreach (ChannelSetUpParameters channelSetUpParameters in deviceSetUpParameters.ChannelSetUpParameters)
            {
                Tracer.WriteInfo($"SetUpDevice(deviceSetUpParameters): existing channel {channelSetUpParameters}");
                if (channelSetUpParameters.Active is false)
                {
                    continue;
                }

                // RPM channels take their own setup path, which also enables them, so the loop
                // skips the vibration-channel steps for them.
                if (channelSetUpParameters.RpmChannel is true)
                {
                    SetUpRpmChannel(c, channelSetUpParameters.ChannelIndex, channelSetUpParameters.Range, channelSetUpParameters.CurrentSource);
                    continue;
                }

                ScopeChannelIndex scopeChannelIndex = channelSetUpParameters.ChannelIndex;
                IChannel scopeDeviceChannel = c.ScopeDevice.Channels()[(int)scopeChannelIndex];

                // A vibration channel that accepts probes gets the built-in vibration-sensor probe
                // before the connected-probe check, which may still override its range.
                if (c.ScopeDevice.Channels()[(int)scopeChannelIndex] is IProbeSource probeSource)
                {
                    probeSource.Probe = probeSource.GetBuiltInProbe(PS4000Probes.VibrationSensor.ToString());
                }

                if (ReuseExistingProbe(c, scopeDeviceChannel, channelSetUpParameters.Range, scopeChannelIndex) is false)
                {
                    // When no connected probe set the range, the requested range is applied unless
                    // the channel already has a probe and its current range already equals the
                    // requested one.
                    if (scopeDeviceChannel is not IProbeSource { Probe: not null } || (c.ScopeDevice.Channels()[(int)scopeChannelIndex].Range.ToNumericRange() != channelSetUpParameters.Range))
                    {
                        scopeDeviceChannel.SetInputRangeAndCoupling(channelSetUpParameters.Range.ToBrivaVikRange(), ChannelCouplings.NotSet);
                    }
                }

                scopeDeviceChannel.Enable();
            }

            // Any previous trigger source is replaced by a NoTriggerTriggerSource before timing is
            // set.
            c.ScopeDevice.Trigger.Source = new NoTriggerTriggerSource();

            // Both timing helpers throw DeviceSetupException on out-of-range values; that type is
            // not in the catch filter below, so it reaches the caller and Start is not called.
            SetUpSampleInterval(c, deviceSetUpParameters);

            SetUpSampleCount(c, deviceSetUpParameters);

            c.ScopeDevice.CaptureMode = deviceSetUpParameters.CaptureMode;

            c.Start();
            Tracer.WriteInfo($"SetUpDevice(dsup):restarted sampling.");
        }
        catch (Exception e) when (e is ConverterNotFoundException or ConverterDisconnectedException)
        {
            DoRequiredCleanUp(c);
        }
    }

    /// <summary>
    /// Returns true when a connected probe whose power state matches its requirement reports a
    /// VelbebexConnectProbe name; the range is then set from the probe and the caller skips its own
    /// range setup. It returns false with the channel untouched when there is no status, the probe
    /// is disconnected, required power differs from actual power, or the name is of another type.
    /// </summary>
    private static bool ReuseExistingProbe(CaptureController captureController, IChannel scopeDeviceChannel, NumericRange<double> voltageRange, ScopeChannelIndex scopeChannelIndex)
    {
        IDeviceProbeStatus? deviceProbeStatus = captureController.ScopeDevice?.GetChannelProbeStatuses()?[(int)scopeChannelIndex];
        if (deviceProbeStatus is null) return false;
        if (deviceProbeStatus.IsConnected is false || deviceProbeStatus.RequiresPower != deviceProbeStatus.IsPowered)
        {
            return false;
        }

        if (deviceProbeStatus.ProbeName is VelbebexConnectProbe probeToUse)
        {
            switch (probeToUse)
            {
                case VelbebexConnectProbe.P702X200P:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange200V, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.P702X20P:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange20V, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.P702X2P:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange2V, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.P438i5A:
                case VelbebexConnectProbe.P438i50A:
                case VelbebexConnectProbe.P438i500A:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange50V, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.P702X200A:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange200V, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.P702X20A:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange20V, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.P702X2A:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange2V, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.VC800mV:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange800mV, ChannelCouplings.NotSet);
                    return true;
                case VelbebexConnectProbe.VC4V:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRange.ChannelInputRange4V, ChannelCouplings.NotSet);
                    return true;
                // Any other value of the enum maps the requested voltage range through
                // ChannelRangeMapper and sets DC coupling, unlike the named cases, which leave
                // coupling as NotSet.
                default:
                    scopeDeviceChannel.SetInputRangeAndCoupling(ChannelRangeMapper.GetChannelRange(voltageRange), ChannelCouplings.DcCoupled);
                    return true;
            }
        }

        Tracer.WriteInfo("Unknown probe detected");
        return false;
    }

    private static void DoRequiredCleanUp(CaptureController c)
    {
        Tracer.WriteInfo("Exception");
        // Close is only called when the device implements IConverter; the reference is cleared
        // either way, so later calls to ConfigureDevice and SetUpSampleInterval return early.
        if (c.ScopeDevice is IConverter converter)
        {
            converter.Close();
        }

        c.ScopeDevice = null;
    }

    private static void SetUpSampleInterval(CaptureController c, DeviceSetUpParameters deviceSetUpParameters)
    {
        int requestedSampleInterval = deviceSetUpParameters.SampleInterval;
        Tracer.WriteInfo($"SetUpSampleInterval() using requested sample interval = {requestedSampleInterval}");
        if (c.ScopeDevice is null)
        {
            return;
        }

        // The interval is written only if RateLimits includes it; otherwise nothing changes and,
        // for a request of 10, the message is "Sample interval 10 is invalid."
        if (c.ScopeDevice.TimeBase.RateLimits.Includes(requestedSampleInterval))
        {
            c.ScopeDevice.TimeBase.Rate = requestedSampleInterval;
            Tracer.WriteInfo($"SetUpSampleInterval() using existent sample interval = {requestedSampleInterval}");
        }
        else
        {
            string message = "Sample interval ";

            message += $"{requestedSampleInterval} ";

            message += "is invalid.";

            throw new DeviceSetupException(message);
        }
    }

    private static void SetUpSampleCount(CaptureController c, DeviceSetUpParameters deviceSetUpParameters)
    {
        int requestedSampleCount = Math.Max(256, deviceSetUpParameters.SampleInterval);
        Tracer.WriteInfo($"SetUpSampleCount() using requested sample count = {requestedSampleCount}");
        if (c.ScopeDevice is null)
        {
            return;
        }

        RangeL sampleCountsRange = c.ScopeDevice.TimeBase.CountLimits;

        // Same rule as for the interval: the count is stored only when CountLimits includes it,
        // otherwise a DeviceSetupException naming the value is thrown and the timebase is left
        // unchanged.
        if (sampleCountsRange.Includes(requestedSampleCount))
        {
            c.ScopeDevice.TimeBase.Count = requestedSampleCount;
            Tracer.WriteInfo($"SetUpSampleCount() using existent sample count= {requestedSampleCount}");
        }
        else
        {
            string message = "Sample count ";

            message += $"{requestedSampleCount} ";

            message += "is invalid.";

            throw new DeviceSetupException(message);
        }
    }

    private static void SetUpRpmChannel(CaptureController c, ScopeChannelIndex scopeChannelIndex, NumericRange<double> voltageRange, bool isCurrentSource)
    {
        // Unlike the timing helpers, a null device here is an error rather than a silent return.
        if (c.ScopeDevice is null)
        {
            throw new ArgumentException("Parameter c.ScopeDevice must not be null.");
        }

        Tracer.WriteInfo($"SetUpRpmChannel() Channel index = {scopeChannelIndex}.");
        IChannel scopeDeviceChannel = c.ScopeDevice.Channels()[(int)scopeChannelIndex];

        if (ReuseExistingProbe(c, scopeDeviceChannel, voltageRange, scopeChannelIndex) is false)
        {
            // For a current-source channel the built-in vibration-sensor probe is loaded; only if
            // that lookup yields no probe is a fixed -2.5 to 2.5 DC-coupled range set.
            if (scopeDeviceChannel is IProbeSource probeSource && isCurrentSource)
            {
                probeSource.Probe = probeSource.GetBuiltInProbe(PS4000Probes.VibrationSensor.ToString());
                if (probeSource.Probe is null)
                {
                    // No probe, adjust range
                    scopeDeviceChannel.SetInputRangeAndCoupling(new RangeD(-2.5, 2.5), ChannelCouplings.DcCoupled);
                }
            }
            else
            {
                // No probe, adjust range
                if (scopeDeviceChannel is IProbeSource isps)
                {
                    // Any probe previously set on the channel is removed before the fixed range is
                    // applied.
                    isps.Probe = null;
                }

                scopeDeviceChannel.SetInputRangeAndCoupling(new RangeD(-2.5, 2.5), ChannelCouplings.DcCoupled);
            }

            // The requested voltage range is then assigned, replacing the fixed -2.5 to 2.5 range
            // set above; this step runs only when no connected probe was reused.
            scopeDeviceChannel.Range = voltageRange.ToBrivaVikRange();
        }

        Tracer.WriteInfo($"SetUpRpmChannel() enable Channel index = {scopeChannelIndex}.");
        // The channel is enabled on every path that reaches here, including when a connected probe
        // was reused.
        scopeDeviceChannel.Enable();
    }
}
