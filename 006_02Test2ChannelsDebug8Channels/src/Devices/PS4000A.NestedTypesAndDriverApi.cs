/*
 * Models the PS4000A device's acquisition settings and declares the native driver entry points
 * they rely on. PS4000ATimeBase converts between a sample rate and the driver's integer timebase
 * index and holds the sample count, scaling both limits by the number of active channels.
 * AutoTriggerSettings keeps trigger direction, source and level, and copies the level into the
 * thresholds of every channel. PS4000AChannel holds per-channel range, probe and threshold state
 * and pushes range and enable changes through ApplyChannelSettings. Calls into the driver made
 * here are serialized by taking DriverLock.
 */
namespace Velbebex.Devices
{
    using BrivaVik.Ranges;
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using Velbebex.Common.Dal.DeviceProbes;
    using Velbebex.Common.Dal.Settings;
    using Velbebex.Common.DalDefinitions;
    using Velbebex.Devices;
    using Velbebex.Devices.Drivers;
    using Velbebex.Devices.Probes;
    using Velbebex.Devices.Triggers;
    using static Velbebex.Common.DalDefinitions.Definitions;
    using Velbebex.Interfaces.DalDefinitions;

    public sealed partial class PS4000A : BaseDevice, IDeviceDriver, IProbeInteractionDevice
    {
        /// <summary>
        /// Changes to rate or count re-run OnChanged, which calls into the driver under DriverLock.
        /// Aggregation is validated against the current sample count, so Count should be set before
        /// Aggregation.
        /// </summary>
        public sealed class PS4000ATimeBase : ITimeBase
        {
            private readonly PS4000A device;
            /// <summary>
            /// Starts at 1, the lower bound of GetAggregationRange.
            /// </summary>
            private int aggregationFactor = 1;
            private uint sampleCount;
            private uint timebaseIndex;

            /// <summary>
            /// Float variant of the timebase query; the interval is reported in nanoseconds through
            /// the out parameter.
            /// </summary>
            [DllImport("ps4000a.dll", EntryPoint = "ps4000aGetTimebase2")]
            private static extern StandardDriverStatusCode GetTimebase2(DriverHandle handle, uint timebase, int noSamples, out float timeIntervalNanoseconds, out int maxSamples, uint segmentIndex);

            public PS4000ATimeBase(PS4000A device)
            {
                this.device = device;
            }

            /// <summary>
            /// Asks the driver for the interval of one sample in segment 0 at the given timebase
            /// index and returns the driver status together with the interval, so callers must
            /// check the status before trusting the interval. maxSamples is requested but not
            /// returned.
            /// </summary>
            private ValueTuple<StandardDriverStatusCode, float> GetTimebaseInterval(uint sampleSpeed)
            {
                lock (DriverLock)
                {
                    float interval; int maxSamples;
                    StandardDriverStatusCode status = GetTimebase2(this.device.Handle, sampleSpeed, 1, out interval, out maxSamples, 0);
                    return new ValueTuple<StandardDriverStatusCode, float>(status, interval);
                }
            }

            public RangeD RateLimits
            {
                get
                {
                    // The upper bound is the block-mode maximum divided by the active channel
                    // count, with Math.Max keeping the divisor at least 1. For example, a maximum
                    // of 80,000,000 with two active channels gives 40,000,000; with no active
                    // channels the full maximum is allowed.
                    return new RangeD(IntegerLookup.aar(1), this.device.deviceCapabilities.MaxSamplingRateBlock / Math.Max(1, this.device.CountActiveChannels()));
                }
            }

            public double Rate
            {
                get
                {
                    // The rate is recomputed from the stored index rather than cached, so it
                    // reports the rate the index actually yields, which can differ from the value
                    // last assigned.
                    return this.ConvertTimebaseToRate(this.GetTimebaseIndex());
                }
                set
                {
                    // NaN is rejected on its own, since any comparison with NaN is false.
                    if (double.IsNaN(value))
                    {
                        throw new ArgumentException("New value is NaN", "SampleRateInHz");
                    }
                    if (this.RateLimits.Excludes(value))
                    {
                        throw new ArgumentOutOfRangeException("SampleRateInHz");
                    }
                    // The conversion truncates to an integer index, so nearby rates can map to the
                    // same index; in that case the index is left alone and OnChanged is not
                    // raised.
                    uint speed = this.ConvertRateToTimebase(value);
                    if (this.GetTimebaseIndex() != speed)
                    {
                        this.SetTimebaseIndex(speed);
                        this.OnChanged(this, EventArgs.Empty);
                    }
                }
            }

            public RangeL CountLimits
            {
                get
                {
                    // Memory is shared among active channels the same way the rate is: a memory
                    // length of 1,000,000 with four active channels allows at most 250,000 samples
                    // per channel.
                    return new RangeL(0L, this.device.deviceCapabilities.MemoryLength / Math.Max(1, this.device.CountActiveChannels()));
                }
            }

            public long Count
            {
                get
                {
                    return (long)((ulong)this.sampleCount);
                }
                set
                {
                    if (this.CountLimits.Excludes(value))
                    {
                        throw new ArgumentOutOfRangeException("Count");
                    }
                    // Only a real change updates the count and triggers the driver call in
                    // OnChanged.
                    if ((long)((ulong)this.sampleCount) != value)
                    {
                        this.sampleCount = (uint)value;
                        this.OnChanged(this, EventArgs.Empty);
                    }
                }
            }

            public int Aggregation
            {
                get
                {
                    return this.aggregationFactor;
                }
                set
                {
                    // The allowed range runs from 1 to the current sample count, so a larger
                    // aggregation needs a larger Count first. No driver call is made on change.
                    if (this.GetAggregationRange().Excludes(value))
                    {
                        throw new ArgumentOutOfRangeException("Aggregation");
                    }
                    if (this.aggregationFactor != value)
                    {
                        this.aggregationFactor = value;
                    }
                }
            }

            internal uint GetTimebaseIndex()
            {
                return this.timebaseIndex;
            }

            private void SetTimebaseIndex(uint sampleSpeed)
            {
                this.timebaseIndex = sampleSpeed;
            }

            internal int GetPreTriggerCount()
            {
                // Splits the capture around the trigger by dividing the sample count by a
                // looked-up divisor and rounding to the nearest integer.
                return (int)Math.Round(this.sampleCount / IntegerLookup.aar(20));
            }

            internal int GetPostTriggerCount()
            {
                // Whatever is not pre-trigger is post-trigger, so the two counts always sum to
                // sampleCount.
                return (int)((long)((ulong)this.sampleCount) - (long)((ulong)this.GetPreTriggerCount()));
            }

            private RangeI GetAggregationRange()
            {
                return new RangeI(1, (int)this.sampleCount);
            }

            /// <summary>
            /// Sets rate and count together and raises OnChanged at most once. The rate is checked
            /// and stored before the count is checked.
            /// </summary>
            public void Set(double sampleRateInHz, long count)
            {
                bool changed = false;
                if (this.RateLimits.Excludes(sampleRateInHz))
                {
                    throw new ArgumentOutOfRangeException("sampleRateInHz");
                }
                uint speed = this.ConvertRateToTimebase(sampleRateInHz);
                if (this.GetTimebaseIndex() != speed)
                {
                    this.SetTimebaseIndex(speed);
                    changed = true;
                }
                if (this.CountLimits.Excludes(count))
                {
                    throw new ArgumentOutOfRangeException("count");
                }
                if ((long)((ulong)this.sampleCount) != count)
                {
                    this.sampleCount = (uint)count;
                    changed = true;
                }
                if (changed)
                {
                    this.OnChanged(this, EventArgs.Empty);
                }
            }

            private double ConvertTimebaseToRate(uint sampleSpeed)
            {
                // The index space has two regions: from the looked-up threshold upward the rate
                // falls linearly with the index after subtracting an offset and scaling the
                // maximum; below it the rate is the maximum divided by index + 1.
                if (sampleSpeed >= (uint)IntegerLookup.aao(6))
                {
                    return this.device.deviceCapabilities.MaxSamplingRateBlock / IntegerLookup.aar(30) / (uint)((int)sampleSpeed - IntegerLookup.aao(3));
                }
                // Index 0 gives the full block-mode maximum and index 3 gives a quarter of it.
                return this.device.deviceCapabilities.MaxSamplingRateBlock / (uint)((int)sampleSpeed + 1);
            }

            private uint ConvertRateToTimebase(double rate)
            {
                // Rates at or above the scaled maximum fall in the fast region and use the
                // logarithmic mapping; slower rates use the linear mapping with an added offset.
                bool fastRate = rate >= this.device.deviceCapabilities.MaxSamplingRateBlock / IntegerLookup.aar(30);
                if (fastRate)
                {
                    // The result is cast to uint, which truncates toward zero rather than
                    // rounding.
                    return (uint)(Math.Log(IntegerLookup.aar(3) / rate * this.device.deviceCapabilities.MaxSamplingRateBlock) / Math.Log(IntegerLookup.aar(20)));
                }
                return (uint)(IntegerLookup.aar(3) / rate * this.device.deviceCapabilities.MaxSamplingRateBlock / IntegerLookup.aar(30) + IntegerLookup.aar(20));
            }

            private void OnChanged(object sender, EventArgs e)
            {
                // Re-issues the memory segment call with the device's MaxValueCode as the segment
                // count so the driver's memory layout follows the new timebase or count.
                lock (DriverLock)
                {
                    int segmentSamples;
                    DriverApi.GetMemorySegments(this.device.Handle, this.device.MaxValueCode, out segmentSamples);
                }
            }
        }

        /// <summary>
        /// Keeps the trigger configuration used when no external trigger is chosen; the source
        /// defaults to the shared NoTriggerSource instance.
        /// </summary>
        private sealed class AutoTriggerSettings : ITrigger
        {
            private readonly PS4000A device;
            private ThresholdDirection thresholdDirection;
            private double autoTriggerValue;
            public static readonly ITriggerSource NoTriggerSource = new NoTriggerTriggerSource();
            private ITriggerSource triggerSource;
            private double thresholdValue;

            public AutoTriggerSettings(PS4000A device)
            {
                this.device = device;
                // The initial direction uses the same code that Mode maps Rising to.
                this.thresholdDirection = (ThresholdDirection)IntegerLookup.aao(3);
                this.triggerSource = AutoTriggerSettings.NoTriggerSource;
            }

            public Common.Dal.Settings.TriggerThresholdDirection Mode
            {
                set
                {
                    // Any value other than Rising or Falling keeps the Rising code, so unknown
                    // modes behave as rising.
                    ThresholdDirection direction = (ThresholdDirection)IntegerLookup.aao(3);
                    if (value == TriggerThresholdDirection.Rising)
                    {
                        direction = (ThresholdDirection)IntegerLookup.aao(3);
                    }
                    else if (value == TriggerThresholdDirection.Falling)
                    {
                        direction = (ThresholdDirection)IntegerLookup.aao(4);
                    }
                    if (this.GetThresholdDirection() != direction)
                    {
                        this.SetThresholdDirection(direction);
                    }
                }
            }

            public ThresholdDirection GetThresholdDirection()
            {
                return this.thresholdDirection;
            }

            private void SetThresholdDirection(ThresholdDirection direction)
            {
                this.thresholdDirection = direction;
            }

            public double AutoTrigger
            {
                get
                {
                    return this.autoTriggerValue;
                }
                set
                {
                    this.autoTriggerValue = value;
                }
            }

            public ITriggerSource Source
            {
                get
                {
                    return this.triggerSource;
                }
                set
                {
                    // Reference comparison; assigning the same source again does nothing.
                    if (this.triggerSource != value)
                    {
                        this.triggerSource = value;
                    }
                }
            }

            public double Value
            {
                get
                {
                    return this.thresholdValue;
                }
                set
                {
                    // A new level is pushed into both the upper and lower threshold of every
                    // channel. Each value is first passed through that channel's Range.Limit,
                    // because the channel threshold setters throw for values the Range excludes,
                    // and channels can have different ranges.
                    if (this.thresholdValue != value)
                    {
                        this.thresholdValue = value;
                        for (int i = 0; i < this.device.channels.Length; i++)
                        {
                            this.device.channels[i].UpperThreshold = this.device.channels[i].Range.Limit(value);
                            this.device.channels[i].LowerThreshold = this.device.channels[i].Range.Limit(value);
                        }
                    }
                }
            }
        }

        public sealed partial class PS4000AChannel : IChannel, ITriggerSource, IProbeSource
        {
            private float analogueOffset;
            /// <summary>
            /// Default range and coupling are exposed as constants; the hardware default is a
            /// separate private code.
            /// </summary>
            public const ChannelRange DefaultRange = (ChannelRange)12;
            public const bool DefaultDcCoupled = false;
            private const ChannelRange DefaultHardwareRange = (ChannelRange)2;
            private static readonly RangeI SampleLimits;
            private static readonly RangeD[] AllHardwareRanges;

            private readonly IConverter converter;
            private readonly TriggerThresholdDirection thresholdDirection;
            private readonly double fullScaleValue;
            private readonly string channelName;
            private BandwidthLimiter? bandwidthLimiter;
            private readonly RangeD[] availableRangeList;
            private bool isEnabled;
            private double upperThresholdValue;
            private double lowerThresholdValue;
            private IProbe attachedProbe;
            private readonly int channelIndex;
            private bool acCoupled;
            private ChannelRange hardwareRangeCode;

            public PS4000AChannel(IConverter device, int index, string name, float analogueOffset)
            {
                this.analogueOffset = analogueOffset;
                this.converter = device;
                this.channelName = name;
                // Every channel shares the same static range array rather than a copy, so altering
                // an element affects all channels.
                this.availableRangeList = AllHardwareRanges;
                this.channelIndex = index;
                // The initial range code comes from the lookup rather than DefaultRange.
                this.hardwareRangeCode = (ChannelRange)IntegerLookup.aao(111);
            }

            public string Name
            {
                get
                {
                    return this.channelName;
                }
            }

            public bool DataIsFromAMicrophoneReportingPascalValues
            {
                get
                {
                    ChannelRange range = this.GetInputRange();
                    // True only when the input range code lies within an inclusive band of two
                    // looked-up codes; all other ranges report false.
                    if ((int)range >= IntegerLookup.aao(1079))
                    {
                        return (int)range <= IntegerLookup.aao(1080);
                    }
                    return false;
                }
            }

            public BandwidthLimiter? BandWidthLimit
            {
                get
                {
                    return this.bandwidthLimiter;
                }
                set
                {
                    this.bandwidthLimiter = value;
                }
            }

            public RangeD[] AvailableRanges
            {
                get
                {
                    return this.availableRangeList;
                }
            }

            /// <summary>
            /// Every assignment reapplies channel settings, even when the value is unchanged.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    return this.isEnabled;
                }
                set
                {
                    this.isEnabled = value;
                    this.ApplyChannelSettings();
                }
            }

            public RangeD Range
            {
                get
                {
                    // With a probe attached the range is expressed in probe units by converting
                    // the hardware range, so thresholds are validated in those units.
                    if (this.Probe != null)
                    {
                        return this.Probe.Convert(this.HardwareRange);
                    }
                    return this.HardwareRange;
                }
                set
                {
                    // The requested range is mapped to a hardware range code, looked up back to a
                    // RangeD, and then goes through the HardwareRange setter's search and
                    // validation.
                    this.HardwareRange = RangeTable.GetRange(this.ToHardwareRange(value));
                }
            }

            public RangeD HardwareRange
            {
                get
                {
                    return RangeTable.GetRange(this.GetInputRange());
                }
                set
                {
                    // Linear search over the table starting at a looked-up index, so entries
                    // before it cannot be selected. The matching array position is itself the
                    // ChannelRange code written to the channel.
                    for (int i = IntegerLookup.aao(3); i < AllHardwareRanges.Length; i++)
                    {
                        if (AllHardwareRanges[i] == value)
                        {
                            // Settings are only reapplied to the device when the range code
                            // actually changes.
                            if ((int)this.GetInputRange() != i)
                            {
                                this.SetInputRange((ChannelRange)i);
                                this.ApplyChannelSettings();
                            }
                            return;
                        }
                    }
                    // Reached when no entry from the start index onward equals the requested
                    // range.
                    throw new ArgumentOutOfRangeException("value", "Value is not a member of AvailableVoltageRanges");
                }
            }

            public double UpperThreshold
            {
                get
                {
                    return this.upperThresholdValue;
                }
                set
                {
                    // Checked against Range, which includes any probe conversion, so an
                    // out-of-range level throws before any state changes.
                    if (this.Range.Excludes(value))
                    {
                        throw new ArgumentOutOfRangeException("UpperThreshold");
                    }
                    if (this.upperThresholdValue != value)
                    {
                        this.upperThresholdValue = value;
                    }
                }
            }

            public double LowerThreshold
            {
                get
                {
                    return this.lowerThresholdValue;
                }
                set
                {
                    // Same validation as UpperThreshold; the two thresholds are checked
                    // independently, so nothing here keeps the lower below the upper.
                    if (this.Range.Excludes(value))
                    {
                        throw new ArgumentOutOfRangeException("LowerThreshold");
                    }
                    if (this.lowerThresholdValue != value)
                    {
                        this.lowerThresholdValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Raw P/Invoke declarations; every call returns the driver status code, which callers must
        /// check themselves. Library names with and without the ".dll" suffix resolve to the same
        /// library on Windows.
        /// </summary>
        private class DriverApi
        {
            [DllImport("ps4000a.dll", EntryPoint = "ps4000aApplyFix")]
            public static extern StandardDriverStatusCode ApplyFix3(int p0, short p1);

            [DllImport("ps4000a.dll", EntryPoint = "ps4000aApplyFixEx")]
            public static extern StandardDriverStatusCode ApplyFixEx(DriverHandle p0, uint p1, ushort p2);

            [DllImport("ps4000a", EntryPoint = "ps4000aGetUnitInfo", CharSet = CharSet.Ansi, BestFitMapping = false)]
            public static extern StandardDriverStatusCode GetUnitInfo(DriverHandle handle, StringBuilder info, short infoLength, out short requiredSize, InfoType infoType);

            [DllImport("ps4000a", EntryPoint = "ps4000aFlashLed")]
            public static extern StandardDriverStatusCode FlashLed(DriverHandle handle, short start);

            [DllImport("ps4000a", EntryPoint = "ps4000aGetValues")]
            public static extern StandardDriverStatusCode GetValues(DriverHandle handle, uint startIndex, ref uint noOfSamples, uint downSampleRatio, DownSamplingMode downSampleRatioMode, uint segmentIndex, out short overflow);

            [DllImport("ps4000a", EntryPoint = "ps4000aGetValuesAsync")]
            public static extern StandardDriverStatusCode GetValuesAsync(DriverHandle handle, uint startIndex, uint noOfSamples, uint downSampleRatio, DownSamplingMode downSampleRatioMode, uint segmentIndex, ChannelSetupCallback callback, IntPtr parameter);

            [DllImport("ps4000a", EntryPoint = "ps4000aOpenUnitProgress")]
            public static extern StandardDriverStatusCode OpenUnitProgress(out DriverHandle handle, out short progressPercent, out BOOL complete);

            [DllImport("ps4000a", EntryPoint = "ps4000aRunStreaming")]
            public static extern StandardDriverStatusCode RunStreaming(DriverHandle handle, ref uint sampleInterval, ReportedTimeUnits sampleIntervalTimeUnits, uint maxPreTriggerSamples, uint maxPostTriggerSamples, short autoStop, uint downSampleRatio, DownSamplingMode downSampleRatioMode, uint overviewBufferSize);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetChannel")]
            public static extern StandardDriverStatusCode SetChannel(DriverHandle handle, Channel channel, BOOL enabled, short type, ChannelRange range, float analogueOffset);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetBandwidthFilter")]
            public static extern StandardDriverStatusCode SetBandwidthFilter(DriverHandle handle, Channel channel, BandwidthLimiter bandwidth);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetProbeInteractionCallback")]
            public static extern StandardDriverStatusCode SetProbeInteractionCallback(DriverHandle handle, Common.Dal.DeviceProbes.ProbeInteractions callback);

            [DllImport("ps4000a", EntryPoint = "ps4000aCalibrateProbe")]
            public static extern StandardDriverStatusCode CalibrateProbe(DriverHandle handle, PS4000A_Channel channel, ushort[] calibrationData);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetAccelerometerProbeAxis")]
            public static extern StandardDriverStatusCode SetAccelerometerProbeAxis(DriverHandle handle, PS4000A_Channel channel, AccelerometerAxis axis);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetTriggerChannelConditions")]
            public static extern StandardDriverStatusCode SetTriggerChannelConditions(DriverHandle handle, Common.DalDefinitions.TriggerConditionBlock.TriggerCondition[] conditions, short nConditions, ConditionKind info);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetTriggerChannelProperties")]
            public static extern StandardDriverStatusCode SetTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties[] channelProperties, short nChannelProperties, BOOL auxOutputEnable, int autoTriggerMilliseconds);

            [DllImport("ps4000a", EntryPoint = "ps4000aCloseUnit")]
            public static extern StandardDriverStatusCode CloseUnit(DriverHandle handle);

            [DllImport("ps4000a", EntryPoint = "ps4000aGetStreamingLatestValues")]
            public static extern StandardDriverStatusCode GetStreamingLatestValues(DriverHandle handle, ChannelSetupCallback callback, IntPtr parameter);

            [DllImport("ps4000a", EntryPoint = "ps4000aGetTimebase")]
            public static extern StandardDriverStatusCode GetTimebase(DriverHandle handle, uint timebase, int noSamples, out int timeIntervalNanoseconds, out int maxSamples, uint segmentIndex);

            [DllImport("ps4000a", EntryPoint = "ps4000aGetTriggerTimeOffset64")]
            public static extern StandardDriverStatusCode GetTriggerTimeOffset64(DriverHandle handle, out long time, out ReportedTimeUnits timeUnits, uint segmentIndex);

            [DllImport("ps4000a", EntryPoint = "ps4000aMemorySegments")]
            public static extern StandardDriverStatusCode GetMemorySegments(DriverHandle handle, uint nSegments, out int nMaxSamples);

            [DllImport("ps4000a", EntryPoint = "ps4000aOpenUnitAsync", CharSet = CharSet.Ansi, BestFitMapping = false)]
            public static extern StandardDriverStatusCode OpenUnitAsync(out short status, StringBuilder serial);

            [DllImport("ps4000a", EntryPoint = "ps4000aRunBlock")]
            public static extern StandardDriverStatusCode RunBlock(DriverHandle handle, int noOfPreTriggerSamples, int noOfPostTriggerSamples, uint timebase, out int timeIndisposedMs, uint segmentIndex, BlockReadyCallback ready, IntPtr parameter);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetDataBuffer")]
            public static extern StandardDriverStatusCode SetDataBuffer(DriverHandle handle, Channel channel, short[] buffer, int bufferLength, uint segmentIndex, DownSamplingMode mode);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetDataBuffers")]
            public static extern StandardDriverStatusCode SetDataBuffers(DriverHandle handle, Channel channel, short[] bufferMax, short[] bufferMin, int bufferLength, uint segmentIndex, DownSamplingMode mode);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetTriggerChannelDirections")]
            public static extern StandardDriverStatusCode SetTriggerChannelDirections(DriverHandle handle, ChannelThresholdSettings[] directions, short nDirections);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetTriggerDelay")]
            public static extern StandardDriverStatusCode SetTriggerDelay(DriverHandle handle, uint delay);

            [DllImport("ps4000a", EntryPoint = "ps4000aStop")]
            public static extern StandardDriverStatusCode Stop(DriverHandle handle);

            [DllImport("ps4000a", EntryPoint = "ps4000aChangePowerSource")]
            public static extern StandardDriverStatusCode ChangePowerSource(DriverHandle handle, StandardDriverStatusCode powerState);

            [DllImport("ps4000a", EntryPoint = "ps4000aRegisterProbeLedColour")]
            public static extern StandardDriverStatusCode RegisterProbeLedColour(DriverHandle handle, VelbebexConnectProbe probe, ProbeLedColour[] colours, ushort colourCount);

            [DllImport("ps4000a", EntryPoint = "ps4000aSetProbeLedDefaults")]
            public static extern StandardDriverStatusCode SetProbeLedDefaults(DriverHandle handle, BOOL enabled);
        }
    }
}
