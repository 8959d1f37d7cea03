/*
 * Models one PS4000A input channel: its range code, coupling flag, enable state and attached
 * probe. It converts trigger thresholds and full scale into clamped ADC sample codes and passes
 * channel settings to the driver's SetChannel call. Attaching or detaching a built-in probe of one
 * particular kind shifts the stored range code by a fixed offset. Alongside it are the packed
 * structs, delegates and enums used for native interop, and a device handle that supplies the
 * driver names.
 */
using System;
using System.Runtime.InteropServices;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Adc;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.Dal.Management;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Drivers;
using Velbebex.Devices.Triggers;
using BrivaVik.Ranges;
using Velbebex.Devices.Probes;
using Velbebex.Common.Dal.Adc.Handles;

namespace Velbebex.Devices
{
    /// <summary>
    ///     High speed USB oscilloscope device.
    ///     This class is a Velbebex.Devices implementation of a PS4000A oscilloscope.
    /// </summary>
    public sealed partial class PS4000A : BaseDevice, IVelbebexDevice, IProbeInteractionDevice
    {

        public sealed partial class PS4000AChannel : IChannel, ITriggerSource, IProbeSource
        {
            #region Enumerations

            /// <summary>
            ///     The input ranges
            /// </summary>
            internal enum RangeCode
            {
                /// <summary>
                /// Members run without gaps from 13 to 30, and each value equals the number in its
                /// name.
                /// </summary>
                Range13 = 13,
                Range14 = 14,
                Range15 = 15,
                Range16 = 16,
                Range17 = 17,
                Range18 = 18,
                Range19 = 19,
                Range20 = 20,
                Range21 = 21,
                Range22 = 22,
                Range23 = 23,
                Range24 = 24,
                Range25 = 25,
                Range26 = 26,
                Range27 = 27,
                Range28 = 28,
                Range29 = 29,
                Range30 = 30
            }
            #endregion

            #region Properties

            /// <summary>
            /// Getting the probe returns the stored reference; setting it stores the new probe and
            /// may also move the hardware range code.
            /// </summary>
            public IProbe Probe
            {
                get
                {
                    return attachedProbe;
                }
                set
                {
                    IProbe previousProbe = attachedProbe;
                    // Assigning the same probe again returns early, so the range offset below is
                    // never applied twice.
                    if (attachedProbe == value)
                    {
                        return;
                    }
                    attachedProbe = value;

                    PS4000.PS4000Channel.BuiltInProbe previousBuiltIn = previousProbe as PS4000.PS4000Channel.BuiltInProbe;
                    // The range code moves up by the offset only when a built-in probe of the
                    // matching kind replaces a channel that had no built-in probe before.
                    if (previousBuiltIn == null
                        && attachedProbe is PS4000.PS4000Channel.BuiltInProbe newBuiltIn
                        && (int)newBuiltIn.GetProbeKind() == ConstantProvider.GetInt32(3))
                    {
                        SetInputRange((ChannelRange)((int)GetInputRange() + ConstantProvider.GetInt32(1081)));
                        return;
                    }

                    // The offset is taken back only when the probe is set to null. Replacing a
                    // built-in probe with a different probe leaves the range code as it is.
                    if (attachedProbe == null
                        && previousBuiltIn != null
                        && (int)previousBuiltIn.GetProbeKind() == ConstantProvider.GetInt32(3))
                    {
                        SetInputRange((ChannelRange)((int)GetInputRange() - ConstantProvider.GetInt32(1081)));
                    }
                }
            }

            #endregion

            #region Internal Methods

            internal int GetChannelIndex()
            {
                return channelIndex;
            }

            internal bool IsAcCoupled()
            {
                return acCoupled;
            }

            private void SetAcCoupled(bool value)
            {
                acCoupled = value;
            }

            internal ChannelRange GetInputRange()
            {
                return hardwareRangeCode;
            }

            private void SetInputRange(ChannelRange value)
            {
                hardwareRangeCode = value;
            }

            internal Definitions.ThresholdDirection ConvertThresholdDirection()
            {
                // Only Rising and Falling have a native counterpart. Any other direction throws a
                // ConverterException whose message contains both the enum name and its integer
                // value.
                switch (thresholdDirection)
                {
                    case TriggerThresholdDirection.Rising:
                        return Definitions.ThresholdDirection.Rising;
                    case TriggerThresholdDirection.Falling:
                        return Definitions.ThresholdDirection.Falling;
                    default:
                        throw new ConverterException(LocalizedStrings.GetString(37458) + thresholdDirection
                            + LocalizedStrings.GetString(37625) + (int)thresholdDirection
                            + LocalizedStrings.GetString(37381));
                }
            }

            internal short GetUpperThresholdCode()
            {
                // Both threshold getters go through ToSampleCode, so they are scaled against the
                // current Range and clamped to SampleLimits.
                return ToSampleCode(UpperThreshold);
            }

            internal short GetLowerThresholdCode()
            {
                return ToSampleCode(LowerThreshold);
            }

            internal ushort GetFullScaleCode()
            {
                // The clamped short sample code is cast to ushort for the full-scale value.
                return (ushort)ToSampleCode(fullScaleValue);
            }

            #endregion

            #region Methods

            public void SetInputRangeAndCoupling(RangeD range, ChannelCouplings coupling)
            {
                // The requested voltage range is mapped to a hardware range code through
                // ToHardwareRange and looked up in RangeTable, and the result is assigned to
                // HardwareRange.
                HardwareRange = RangeTable.GetRange(ToHardwareRange(range));
                // The stored coupling flag is true when the requested coupling is DC.
                SetAcCoupled(coupling == ChannelCouplings.DC);
            }

            public void Enable()
            {
                // Enable only changes the flag and does not call the driver itself.
                // ApplyChannelSettings reads Enabled when it builds the SetChannel call.
                Enabled = true;
            }

            /// <summary>
            /// This overload stores the given code directly and skips the probe conversion and the
            /// available-range clamping used by the RangeD overload.
            /// </summary>
            public void SetInputRangeAndCoupling(Velbebex.Common.DalDefinitions.ChannelRange channelRange, ChannelCouplings coupling)
            {
                 SetInputRange(channelRange);
                 SetAcCoupled(coupling == ChannelCouplings.DC);
            }

            public void Disable()
            {
                Enabled = false;
            }

            public IProbe GetBuiltInProbe(string name)
            {
                // No name matches here; every call returns null.
                return null;
            }

            #endregion
            #region Private Methods

            private ChannelRange ToHardwareRange(RangeD range)
            {
                // With no probe, the request is first intersected with the last entry of
                // AvailableRanges, so it cannot reach past that range before the lookup. With a
                // probe, InvConvert maps the request back to input-side volts before
                // RangeTable.FindChannelRange matches it.
                return Probe == null ? RangeTable.FindIncludingRange(AvailableRanges[^1].Intersection(range)) : RangeTable.FindChannelRange(Probe.InvConvert(range));
            }

            private short ToSampleCode(double voltage)
            {
                // The voltage is scaled as a fraction of Range.High times a constant, rounded by
                // Math.Round (ties go to even by default), clamped to SampleLimits, then cast to
                // short. For example, a voltage of half Range.High gives half the constant before
                // rounding.
                return (short)SampleLimits.Limit((int)Math.Round(voltage / Range.High * ConstantProvider.GetDouble(5)));
            }

            private void ApplyChannelSettings()
            {
                // If the converter is not an IVelbebexDevice, the method returns silently and
                // nothing is sent to the driver.
                if (converter is not IVelbebexDevice device)
                {
                    return;
                }
                // The channel index is cast to the driver's Channel enum, Enabled becomes BOOL,
                // coupling becomes 1 or 0, and the range code and analogue offset are passed as
                // they are. The returned status goes to CheckDriverStatus.
                device.CheckDriverStatus(DriverApi.SetChannel(converter.Handle,
                    (Velbebex.Common.DalDefinitions.Definitions.Channel)GetChannelIndex(),
                    Enabled ? BOOL.TRUE : BOOL.FALSE,
                    IsAcCoupled() ? (short)1 : (short)0,
                    GetInputRange(),
                    analogueOffset));
            }
            #endregion

            /// <summary>
            /// Runs once per type before first use and fills the shared SampleLimits and
            /// AllHardwareRanges from ConstantProvider values.
            /// </summary>
            static PS4000AChannel()
            {
                SampleLimits = new RangeI(ConstantProvider.GetInt32(1083), ConstantProvider.GetInt32(1084));
                // The array length and the slot indices all come from ConstantProvider. Any slot
                // that is not written below keeps its default null.
                RangeD[] ranges = new RangeD[ConstantProvider.GetInt32(1085)];
                ranges[0] = new RangeD(ConstantProvider.GetDouble(31), ConstantProvider.GetDouble(32));
                ranges[1] = new RangeD(ConstantProvider.GetDouble(8), ConstantProvider.GetDouble(9));
                ranges[ConstantProvider.GetInt32(3)] = new RangeD(ConstantProvider.GetDouble(10), ConstantProvider.GetDouble(11));
                ranges[ConstantProvider.GetInt32(4)] = new RangeD(ConstantProvider.GetDouble(12), ConstantProvider.GetDouble(13));
                ranges[ConstantProvider.GetInt32(6)] = new RangeD(ConstantProvider.GetDouble(14), ConstantProvider.GetDouble(15));
                ranges[ConstantProvider.GetInt32(2)] = new RangeD(ConstantProvider.GetDouble(16), ConstantProvider.GetDouble(17));
                ranges[ConstantProvider.GetInt32(21)] = new RangeD(ConstantProvider.GetDouble(18), ConstantProvider.GetDouble(3));
                ranges[ConstantProvider.GetInt32(114)] = new RangeD(ConstantProvider.GetDouble(19), ConstantProvider.GetDouble(20));
                ranges[ConstantProvider.GetInt32(115)] = new RangeD(ConstantProvider.GetDouble(21), ConstantProvider.GetDouble(22));
                ranges[ConstantProvider.GetInt32(116)] = new RangeD(ConstantProvider.GetDouble(23), ConstantProvider.GetDouble(24));
                ranges[ConstantProvider.GetInt32(111)] = new RangeD(ConstantProvider.GetDouble(25), ConstantProvider.GetDouble(26));
                ranges[ConstantProvider.GetInt32(117)] = new RangeD(ConstantProvider.GetDouble(27), ConstantProvider.GetDouble(28));
                ranges[ConstantProvider.GetInt32(121)] = new RangeD(ConstantProvider.GetDouble(7), ConstantProvider.GetDouble(0));
                AllHardwareRanges = ranges;
            }
        }

        /// <summary>
        ///     3 channel accelerometer axis.
        /// </summary>
        public enum AccelerometerAxis : short
        {
            /// <summary>
            ///     The x-axis
            /// </summary>
            X,
            /// <summary>
            ///     The y-axis
            /// </summary>
            Y,
            /// <summary>
            ///     The z-axis
            /// </summary>
            Z
        }

        /// <summary>
        ///     Some models support setting a bandwidth limiter to avoid high-frequency noise on the signal.
        /// </summary>
        public enum BandwidthLimiter
        {
            /// <summary>
            ///     Bandwidth is using the full available
            /// </summary>
            BandwidthFull,

            /// <summary>
            ///     Bandwidth is limited to +-20KHz
            /// </summary>
            Bandwidth20KHz,

            /// <summary>
            ///     Bandwidth is limited to +-100KHz
            /// </summary>
            Bandwidth100KHz,

            /// <summary>
            ///     Bandwidth is limited to +-1MHz
            /// </summary>
            Bandwidth1MHz
        }

        /// <summary>
        /// Delegate for a callback that receives the driver handle, a status code and the caller's
        /// parameter pointer.
        /// </summary>
        private delegate void BlockReadyCallback(DriverHandle handle, StandardDriverStatusCode status, IntPtr pParameter);

        /// <summary>
        /// Delegate for a callback that receives a sample count, start index, overflow flags,
        /// trigger position, triggered flag, auto-stop flag and the caller's parameter pointer.
        /// </summary>
        private delegate void ChannelSetupCallback(DriverHandle handle, int noOfSamples, uint startIndex, short overflow, uint triggerAt, short triggered, short autoStop, IntPtr pParameter);

        /// <summary>
        /// Sequential layout with Pack = 1 lays the fields out in declaration order with no padding
        /// between them, so the struct layout follows the field order exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ChannelThresholdSettings
        {
            public Definitions.PS4000A_Channel Channel3;
            public Definitions.ThresholdDirection Direction;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TriggerConditionSet
        {
            /// <summary>
            /// The array of conditions is carried together with a separate short count of entries.
            /// </summary>
            public TriggerConditionBlock.TriggerCondition[] Conditions;
            public short ConditionCount;
        }

        /// <summary>
        /// A channel and LED position, followed by three single-byte flags, in packed sequential
        /// layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ProbeLedColour
        {
            public Definitions.Channel TargetChannel;
            public PS4000AProbeLeds.ProbeLedPosition LedPosition;
            public byte FlagOne;
            public byte FlagTwo;
            public byte FlagThree;
        }

        /// <summary>
        /// The explicit values 1 and 2 are kept so that these members keep fixed integer values.
        /// </summary>
        private enum ConditionKind
        {
            ClearTrigger = 1,
            AddTrigger = 2
        }
    }
}

internal class PS4000ADeviceHandle : DeviceHandle
{
    /// <summary>
    /// Both names are read from the same localized string entry, so DriverName and KernelDriverName
    /// return equal text.
    /// </summary>
    private readonly string driverName = LocalizedStrings.GetString(37572);
    private readonly string kernelDriverName = LocalizedStrings.GetString(37572);

    public override string DriverName => driverName;
    public override string KernelDriverName => kernelDriverName;
}
