/*
 * Holds the per-channel settings and the sampling timebase of a PS4000 device. Each channel pushes
 * its enable state, coupling and range code to the driver through ApplyChannelSettings and
 * DriverApi.SetChannel, and the owner's CheckStatus checks each returned status. A built-in
 * vibration sensor probe shifts the stored range code by IntegerLookup.GetInt(1081): the shift is
 * added when the probe is attached and removed when it is detached. HardwareRange takes the shift
 * off again so it always indexes voltageRanges with the plain code. The timebase keeps a rate
 * code, a sample count and an aggregation, and splits its rate and memory limits across the
 * enabled channels.
 */
namespace Velbebex.Devices;

using Common;
using Common.Dal.Settings;
using Common.DalDefinitions;
using Probes;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Triggers;
using static Common.DalDefinitions.Definitions;
using static Common.DalDefinitions.StandardDriverStatusCode;

public sealed partial class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
{

    /// <summary>
    /// Common class for all channel implementations in this device.
    /// </summary>
    public sealed partial class PS4000Channel : IChannel, ITriggerSource, IProbeSource
    {
        /// <summary>
        /// Order matters here: the Range reads that set the thresholds need channelRange to be set
        /// first. With no probe yet, Range equals HardwareRange, so a range of -6..6 gives
        /// thresholds of 2 and -2.
        /// </summary>
        internal PS4000Channel(PS4000 device, int dalChannel, String aChannelName)
        {
            builtInProbes = Array.Empty<IProbe>();
            this.owner = device;
            channelIndex = dalChannel;
            this.name = aChannelName;
            // The array is assigned by reference, so AvailableRanges exposes the same
            // voltageRanges array.
            availableRanges = voltageRanges;
            SetChannelRange((ChannelRange)IntegerLookup.GetInt(111));
            thresholdDirection = owner.TriggerSettings!.TriggerThresholdDirection;
            rangeLow = Range.High / 3;
            lowerThreshold = Range.Low / 3;
            fullScaleValue =
                owner.Settings.DeviceProperties!.HardwareTriggerThresholdHysteresisPercent.Find(channelIndex);

            // Only the pairing of model IntegerLookup.GetInt(1209) with the channel from
            // MapRangeCode(owner.HardwareVersion) skips the driver query and gets just the optical
            // sensor.
            if (owner.model != IntegerLookup.GetInt(1209) || dalChannel != MapRangeCode(owner.HardwareVersion))
            {
                try
                {
                    StandardDriverStatusCode dalCallResult = DriverApi.HasCurrentSource(device.Handle, (Channel)dalChannel, out short hasCurrentSource);
                    // VELBEBEX_OK and LOG_CHANNEL_DISABLED are both accepted. Any other status is
                    // only logged, and hasCurrentSource is still read below.
                    if (dalCallResult != VELBEBEX_OK && dalCallResult != LOG_CHANNEL_DISABLED)
                    {
                        Tracer.WriteError(
                            $"PS4000.PS4000Channel({device}, channel={dalChannel}) - PS4000_SetHardwareTrigger(handle, channel, &maxEnum) = {dalCallResult} ({(int)dalCallResult})");
                    }

                    // Any nonzero answer adds the vibration and resistance probes. Otherwise the
                    // empty array set at the start stays in place.
                    if (hasCurrentSource != 0)
                    {
                        Tracer.WriteInfo(
                            $"PS4000.PS4000Channel({device}, channel={dalChannel}) - Found Built In Probes (Optical and Value)");
                        builtInProbes = new IProbe[]
                        {
                            new BuiltInProbe(PS4000Probes.VibrationSensor),
                            new BuiltInProbe(PS4000Probes.ResistanceMeasurement)
                        };
                    }
                }
                catch (Exception e)
                {
                    // A throwing driver call does not stop construction. The channel keeps an
                    // empty built-in probe list.
                    Tracer.WriteInfo(
                        "PS4000Channel() - Could not check channel is enabled - seems to cause dll issues");
                    Tracer.WriteExceptionAsInfo(e);
                }
            }
            else
            {
                builtInProbes = new IProbe[]
                {
                    new BuiltInProbe(PS4000Probes.OpticalSensor)
                };
            }

            // Going through the property calls ApplyChannelSettings, so a new channel ends by
            // sending a disable request with range code 0 on owner.Handle.
            Enabled = false;
        }

        /// <inheritdoc Cref="IChannel"/>
        public string Name => name;

        /// <inheritdoc Cref="IChannel"/>
        public RangeD[] AvailableRanges => availableRanges;

        /// <inheritdoc Cref="IChannel"/>
        public bool Enabled
        {
            get => enabled;
            set
            {
                // The driver is updated on every set, even when the value does not change.
                enabled = value;
                ApplyChannelSettings();
            }
        }

        /// <inheritdoc Cref="IChannel"/>
        public RangeD Range
        {
            // BuiltInProbe.Convert returns its input, so built-in probes report the hardware range
            // unchanged.
            get => Probe == null ? HardwareRange : Probe.Convert(HardwareRange);
            // The requested range is mapped to a hardware code, turned back into a RangeD, and
            // passed to the HardwareRange setter. That setter needs an exact match in
            // voltageRanges.
            set => HardwareRange = RangeTable.GetRange(ToHardwareRange(value));
        }

        /// <inheritdoc Cref="IChannel"/>
        public RangeD HardwareRange
        {
            // With the vibration sensor, the stored code carries the offset. For example, if index
            // 5 was chosen, the stored code is 5 plus the offset, and subtracting it indexes
            // voltageRanges[5] again.
            get => Probe is BuiltInProbe builtIn && builtIn.GetProbeKind() == PS4000Probes.VibrationSensor
                ? new RangeD(voltageRanges[(int)GetChannelRange() - IntegerLookup.GetInt(1081)])
                : new RangeD(voltageRanges[(int)GetChannelRange()]);
            set
            {
                // The search starts at index 2, so the first two entries can never be selected. A
                // match must be exactly equal.
                for (int i = 2; i < voltageRanges.Length; ++i)
                {
                    if (voltageRanges[i] != value) continue;

                    // When the index is already stored, the setter returns early and makes no
                    // driver call.
                    if ((int)GetChannelRange() == i) return;

                    SetChannelRange((ChannelRange)i);
                    if (Probe is BuiltInProbe builtIn)
                    {
                        switch (builtIn.GetProbeKind())
                        {
                            case PS4000Probes.OpticalSensor:
                                break;
                            case PS4000Probes.VibrationSensor:
                                // The plain index is stored first, and then the vibration sensor's
                                // offset is added back on top of it.
                                SetChannelRange((ChannelRange)((int)GetChannelRange() + IntegerLookup.GetInt(1081)));
                                break;
                            default:
                                // The resistance measurement probe ends up here.
                                throw new NotSupportedException();
                        }
                    }

                    ApplyChannelSettings();

                    return;
                }

                // Reached only when no entry from index 2 onward equals the value.
                throw new ArgumentOutOfRangeException(nameof(value), "The value is not one of the hardware ranges");
            }
        }

        /// <inheritdoc Cref="IChannel"/>
        public IProbe? Probe
        {
            get => activeProbe;
            set
            {
                IProbe? oldProbe = activeProbe;

                // Setting the same probe again changes nothing and makes no driver call.
                if (activeProbe == value)
                {
                    return;
                }

                activeProbe = value;

                // Only a built-in probe counts as a previous probe for the offset rules below.
                if (oldProbe is not BuiltInProbe)
                {
                    oldProbe = null;
                }

                // The offset is added only when moving from no probe, or a non-built-in probe, to
                // the vibration sensor. Moving from another built-in probe does not add it.
                if (oldProbe == null && activeProbe is BuiltInProbe newProbe &&
                    newProbe.GetProbeKind() == PS4000Probes.VibrationSensor)
                {
                    SetChannelRange((ChannelRange)((int)GetChannelRange() + IntegerLookup.GetInt(1081)));
                    ApplyChannelSettings();
                    return;
                }

                // The offset is removed only when the vibration sensor is replaced by null.
                // Switching from it to another probe leaves the code as it is.
                if (activeProbe == null && oldProbe is BuiltInProbe previousProbe &&
                    previousProbe.GetProbeKind() == PS4000Probes.VibrationSensor)
                {
                    SetChannelRange((ChannelRange)((int)GetChannelRange() - IntegerLookup.GetInt(1081)));
                    ApplyChannelSettings();
                }
            }
        }

        /// <inheritdoc Cref="IChannel"/>
        public double UpperThreshold
        {
            get => rangeLow;
            set
            {
                // The value is checked against the probe-converted Range. A change is only stored
                // here; the device sees it later through GetUpperThresholdCode.
                if (Range.Excludes(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (rangeLow != value)
                {
                    rangeLow = value;
                }
            }
        }

        /// <inheritdoc Cref="IChannel"/>
        public double LowerThreshold
        {
            get => lowerThreshold;
            set
            {
                // Follows the same rule as UpperThreshold: it is checked against the current Range
                // and only stored, with no driver call.
                if (Range.Excludes(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (lowerThreshold != value)
                {
                    lowerThreshold = value;
                }
            }
        }

        internal ChannelRange GetChannelRange()
        {
            return channelRange;
        }

        private void SetChannelRange(ChannelRange value)
        {
            channelRange = value;
        }

        internal int GetChannelIndex()
        {
            return channelIndex;
        }

        internal bool IsAcCoupled()
        {
            return isAcCoupled;
        }

        private void SetAcCoupled(bool value)
        {
            isAcCoupled = value;
        }

        /// <summary>
        /// Reads the owner's current trigger settings, not the value cached when the channel was
        /// built. Any direction other than Rising or Falling throws ConverterException.
        /// </summary>
        internal ThresholdDirection GetThresholdDirection()
        {
            switch (owner.TriggerSettings!.TriggerThresholdDirection)
            {
                case TriggerThresholdDirection.Rising:
                    return ThresholdDirection.Rising;
                case TriggerThresholdDirection.Falling:
                    return ThresholdDirection.Falling;
                default:
                    throw new ConverterException(
                        $"PS4000.PS4000Channel.TriggerThresholdDirection() - Does not support {thresholdDirection} ({(int)thresholdDirection})");
            }
        }

        /// <summary>
        /// The code is scaled against the Range in effect when this is called, so changing the
        /// range later changes the code for the same voltage.
        /// </summary>
        internal short GetUpperThresholdCode()
        {
            return ToDeviceValue(UpperThreshold);
        }

        internal short GetLowerThresholdCode()
        {
            return ToDeviceValue(LowerThreshold);
        }

        internal ushort GetFullScaleCode()
        {
            // The short result of ToDeviceValue is cast to ushort.
            return (ushort)ToDeviceValue(fullScaleValue);
        }

        /// <inheritdoc Cref="IChannel"/>
        public void SetInputRangeAndCoupling(ChannelRange channelRange,
            ChannelCouplings coupling)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc Cref="IChannel"/>
        public void SetInputRangeAndCoupling(RangeD range,
            ChannelCouplings coupling)
        {
            // The HardwareRange setter throws before the coupling is touched if the range has no
            // exact match. When it changes the range it already applies the settings, so this path
            // can send two SetChannel calls.
            HardwareRange = RangeTable.GetRange(ToHardwareRange(range));
            SetAcCoupled(coupling == ChannelCouplings.AC);
            ApplyChannelSettings();
        }

        /// <inheritdoc Cref="IChannel"/>
        public void Enable()
        {
            Enabled = true;
        }

        /// <inheritdoc Cref="IChannel"/>
        public void Disable()
        {
            Enabled = false;
        }

        /// <inheritdoc Cref="IChannel"/>
        public IProbe? GetBuiltInProbe(string name)
        {
            // Names come from the PS4000Probes enum names, such as "OpticalSensor". The first
            // match is returned, or null when there is none.
            foreach (IProbe innerProbe in builtInProbes)
            {
                if (innerProbe.Name == name)
                {
                    return innerProbe;
                }
            }

            return null;
        }

        #region Private

        private ChannelRange ToHardwareRange(RangeD value)
        {
            // Without a probe, the request is clipped to the last available range before the
            // including range is looked up. With a probe, the range is first mapped back through
            // InvConvert.
            return Probe == null ? RangeTable.FindIncludingRange(AvailableRanges[^1].Intersection(value)) : RangeTable.FindChannelRange(Probe.InvConvert(value));
        }

        private short ToDeviceValue(double voltage)
        {
            // The voltage is taken as a fraction of Range.High, scaled by
            // IntegerLookup.GetDouble(5), rounded, and clamped by SampleCountRange.Limit. For
            // example, half of High gives half the scale factor.
            return (short)SampleCountRange.Limit((int)Math.Round(voltage / Range.High * IntegerLookup.GetDouble(5)));
        }

        private void ApplyChannelSettings()
        {
            if (this.Enabled)
            {
                // The driver takes a DC flag, so AC coupling is sent as false. The stored range
                // code is sent as it is, including any vibration offset.
                owner.CheckStatus(DriverApi.SetChannel(owner.Handle, (Channel)GetChannelIndex(),
                    true,
                    !IsAcCoupled(), GetChannelRange()));
            }
            else
            {
                // A disabled channel always sends DC false and range code 0, whatever is stored.
                owner.CheckStatus(DriverApi.SetChannel(owner.Handle, (Channel)GetChannelIndex(),
                    false,
                    false,
                    (ChannelRange)0));
            }
        }

        #endregion

        /// <summary>
        /// Implements a concreted class for probes
        /// </summary>
        internal class BuiltInProbe : IProbe
        {
            /// <summary>
            /// Name comes from this value's enum name, and all three conversions return their input
            /// unchanged.
            /// </summary>
            private readonly PS4000Probes probeKind;

            /// <summary>
            /// Constructs a new instance
            /// </summary>
            public BuiltInProbe(PS4000Probes probe)
            {
                this.probeKind = probe;
            }

            public PS4000Probes GetProbeKind()
            {
                return probeKind;
            }

            /// <inheritdoc Cref="IProbe"/>
            public String Name => GetProbeKind().ToString();

            /// <inheritdoc Cref="IProbe"/>
            public Signal ConvertI(Signal value) { return value; }

            /// <inheritdoc Cref="IProbe"/>
            public RangeD Convert(RangeD value) { return value; }

            /// <inheritdoc Cref="IProbe"/>
            public RangeD InvConvert(RangeD value) { return value; }
        }

        /// <summary>
        /// Gives a description of a PS4000 builtin probe
        /// </summary>
        public enum PS4000Probes
        {
            /// <summary>
            /// Built-in optical sensor
            /// </summary>
            OpticalSensor = 0,

            /// <summary>
            /// Resistance measurement
            /// </summary>
            ResistanceMeasurement = 1,

            /// <summary>
            /// Vibration sensor
            /// </summary>
            VibrationSensor = 2
        }

        /// <summary>
        /// Each member is named after its own numeric value, 13 through 30.
        /// </summary>
        internal enum ChannelCode
        {
            Code13 = 13,
            Code14 = 14,
            Code15 = 15,
            Code16 = 16,
            Code17 = 17,
            Code18 = 18,
            Code19 = 19,
            Code20 = 20,
            Code21 = 21,
            Code22 = 22,
            Code23 = 23,
            Code24 = 24,
            Code25 = 25,
            Code26 = 26,
            Code27 = 27,
            Code28 = 28,
            Code29 = 29,
            Code30 = 30
        }
    }

    /// <summary>
    /// Implements a PS4000TimeBase
    /// </summary>
    public sealed partial class PS4000TimeBase : ITimeBase
    {
        /// <summary>
        /// Shared with the device, which supplies the capabilities and the enabled-channel count
        /// behind every limit.
        /// </summary>
        private readonly PS4000 device;
        private uint count;
        private int aggregation;
        private uint rateCode;
        private readonly short unitCode;

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        public PS4000TimeBase(PS4000 device)
        {
            this.device = device;
            // Aggregation starts at 1, the lower bound of GetAggregationRange.
            aggregation = 1;
        }

        /// <inheritdoc Cref="Velbebex.Devices.ITimeBase"/>
        public RangeD RateLimits =>
            new(IntegerLookup.GetDouble(1), device.DeviceCapabilities.MaxSamplingRateBlock / Math.Max(1, device.CountEnabledChannels()));

        /// <inheritdoc Cref="Velbebex.Devices.ITimeBase"/>
        public double Rate
        {
            get => GetSampleRate(GetRateCode());
            set
            {
                // NaN is rejected on its own, before the limit check. The upper limit is the block
                // maximum divided by the number of enabled channels (at least 1), so four enabled
                // channels get a quarter of it.
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("Value cannot be NaN", nameof(value));
                }

                if (RateLimits.Excludes(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                // Rates that map to the same timebase index cause no notification.
                uint timebase = GetTimebaseIndex(value);
                if (GetRateCode() != timebase)
                {
                    SetRateCode(timebase);
                    NotifyChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <inheritdoc Cref="Velbebex.Devices.ITimeBase"/>
        public RangeL CountLimits => new(0, device.DeviceCapabilities.MemoryLength / Math.Max(1, device.CountEnabledChannels()));

        /// <inheritdoc Cref="Velbebex.Devices.ITimeBase"/>
        public long Count
        {
            get => count;
            set
            {
                // The upper limit is the memory length divided by the number of enabled channels,
                // and the lower limit is 0.
                if (CountLimits.Excludes(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (count != value)
                {
                    count = (uint)value;
                    NotifyChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <inheritdoc Cref="Velbebex.Devices.ITimeBase"/>
        public int Aggregation
        {
            get => aggregation;
            set
            {
                // Must lie between 1 and Count. A change raises no notification.
                if (GetAggregationRange().Excludes(value))
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (this.aggregation != value)
                {
                    this.aggregation = value;
                }
            }
        }

        internal uint GetRateCode()
        {
            return rateCode;
        }

        private void SetRateCode(uint value)
        {
            rateCode = value;
        }

        internal short GetUnitCode()
        {
            return unitCode;
        }

        internal int GetPreTriggerSamples()
        {
            // The pre-trigger share is Count divided by IntegerLookup.GetDouble(20), rounded.
            return (int)Math.Round(Count / IntegerLookup.GetDouble(20));
        }

        internal int GetPostTriggerSamples()
        {
            // The remainder goes after the trigger, so pre and post always add up to Count. For
            // example, with Count 1000 and a pre-trigger count of p, this returns 1000 minus p.
            return (int)(Count - GetPreTriggerSamples());
        }

        private RangeI GetAggregationRange()
        {
            return new RangeI(1, (int)Count);
        }
    }
}
