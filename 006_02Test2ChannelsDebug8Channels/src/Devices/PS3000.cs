/*
 * Drives a data-acquisition unit with up to four input channels through the native ps3000 library
 * and presents it as a BaseDevice with channels, a time base and a trigger. Opening is
 * asynchronous: BeginOpen creates a gated OpenOperation, the base result polls progress, and
 * EndOpen reads the model from the driver and builds the matching channels, capabilities and time
 * base. StartCapture sends the channel, timebase and trigger settings to the driver, then starts a
 * block capture or streaming, depending on the mode chosen through CaptureMode. Reading State
 * polls the driver for block completion, and GetData turns the driver's raw 16-bit counts into
 * scaled Signal objects. Native calls on an open handle run under the shared
 * BaseDevice.DriverLock, and native exceptions go through HandleException, which always throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Adc.Handles;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Drivers;
using Velbebex.Devices.Probes;
using Velbebex.Devices.Triggers;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace Velbebex.Devices
{
    public sealed class PS3000 : BaseDevice
    {
        /// <summary>
        /// Library name used by most imports below and by FileName; ApplyFixEx and the outer
        /// ApplyFix import name the file "ps3000.dll" directly instead.
        /// </summary>
        private const string LibraryName = "ps3000";

        /// <summary>
        /// P/Invoke surface of the driver. Functions returning BOOL are cast to bool by callers,
        /// and every call except the open pair takes the DriverHandle obtained from
        /// OpenUnitProgress.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Writes the requested text into the caller's StringBuilder, limited to stringLength
            /// characters; TryGetUnitInfo treats any nonzero return as success.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "ps3000_get_unit_info", CharSet = CharSet.Ansi, BestFitMapping = false)]
            public static extern short GetUnitInfo(DriverHandle handle, StringBuilder @string, short stringLength, UnitInfoKey info);

            [DllImport(LibraryName, EntryPoint = "ps3000_flash_led")]
            public static extern BOOL FlashLed(DriverHandle handle);

            [DllImport(LibraryName, EntryPoint = "ps3000_get_streaming_last_values")]
            public static extern short GetStreamingLastValues(DriverHandle handle, StreamingCallback callback);

            /// <summary>
            /// Always takes four channel buffers; callers pass null for channels that are disabled
            /// or absent on two-channel models.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "ps3000_get_streaming_values_no_aggregation")]
            public static extern uint GetStreamingValuesNoAggregation(DriverHandle handle, ref double startTime, short[] bufferAChannelA, short[] bufferAChannelB, short[] bufferAChannelC, short[] bufferAChannelD, out short overflows, out uint triggeredAt, out BOOL triggered, uint noOfValues);

            [DllImport(LibraryName, EntryPoint = "ps3000_get_timebase")]
            public static extern BOOL GetTimebase(DriverHandle handle, short timebase, int size, out int timeIntervalNanoseconds, out Definitions.ReportedTimeUnits reportedTimeUnits, short oversample, out int maxDataPoints);

            /// <summary>
            /// Only starts the open; the handle is delivered later by OpenUnitProgress once it
            /// reports completion.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "ps3000_open_unit_async")]
            public static extern BOOL OpenUnitAsync();

            /// <summary>
            /// Returns true once the open has finished, setting handle; while false,
            /// progressPercent reports how far the open has got.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "ps3000_open_unit_progress")]
            public static extern BOOL OpenUnitProgress(out DriverHandle handle, out short progressPercent);

            [DllImport(LibraryName, EntryPoint = "ps3000_run_block")]
            public static extern BOOL RunBlock(DriverHandle handle, int noOfValues, short timebase, short oversample, out int timeIndisposed);

            [DllImport(LibraryName, EntryPoint = "ps3000_run_streaming")]
            public static extern BOOL RunStreaming(DriverHandle handle, short sampleInterval, int maxDataPoints, BOOL windowed);

            /// <summary>
            /// Used by PS3000RunStreaming; sampleInterval is expressed in reportedUnits, and the
            /// last two arguments control the aggregation delivered to StreamingCallback.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "ps3000_run_streaming_ns")]
            public static extern BOOL RunStreamingNs(DriverHandle handle, uint sampleInterval, Definitions.ReportedTimeUnits reportedUnits, uint maxSamples, BOOL autoStop, uint noOfSamplesPerAggregate, uint overviewBufferSize);

            [DllImport(LibraryName, EntryPoint = "ps3000_set_channel")]
            public static extern BOOL SetChannel(DriverHandle handle, Definitions.Channel number, BOOL enabled, BOOL dcCoupling, ChannelRange range);

            [DllImport(LibraryName, EntryPoint = "ps3000_set_trigger")]
            public static extern BOOL SetTrigger(DriverHandle handle, TriggerChannel source, short threshold, TriggerThresholdDirection direction, short delay, short autoTrigger);

            [DllImport(LibraryName, EntryPoint = "ps3000_close_unit")]
            public static extern void CloseUnit(DriverHandle handle);

            /// <summary>
            /// Returns the number of samples copied into the four buffers; callers compare it with
            /// tb.Count.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "ps3000_get_values")]
            public static extern int GetValues(DriverHandle handle, short[] bufferAChannelA, short[] bufferAChannelB, short[] bufferAChannelC, short[] bufferAChannelD, out short overflows, int noOfValues);

            [DllImport(LibraryName, EntryPoint = "ps3000_ready")]
            public static extern ReadyState Ready(DriverHandle handle);

            [DllImport(LibraryName, EntryPoint = "ps3000_stop")]
            public static extern void Stop(DriverHandle handle);

            [DllImport("ps3000.dll", EntryPoint = "ps3000_apply_fixEx")]
            public static extern short ApplyFixEx(DriverHandle handle, uint fix, ushort value);
        }

        /// <summary>
        /// Selects how StartCapture and GetData run: None uses RunBlock and GetValues, Streaming
        /// uses RunStreamingNs with the streaming callback, and Legacy uses RunStreaming.
        /// </summary>
        private enum StreamingMode
        {
            None = 0,
            [Obsolete]
            Legacy = 1,
            Streaming = 2
        }

        /// <summary>
        /// Signature of the streaming callback; overviewBuffers is read as an array of pointers
        /// with a channel's first buffer at channel*2 and its second at channel*2+1.
        /// </summary>
        private unsafe delegate void StreamingCallback(short** overviewBuffers, short overflow, uint triggeredAt, short triggered, short autoStop, uint valueCount);

        /// <summary>
        /// Status codes obtained by parsing unit-info text in DriverGetStatus;
        /// CheckAndSetDriverResultData closes the unit for every value except Ok and Overheated.
        /// </summary>
        private enum DriverStatus : short
        {
            Faulted = 6,
            Busy = 4,
            Idle = 1,
            Disconnected = 2,
            Missing = 3,
            Overheated = 5,
            Ok = 0,
            Unknown = 7
        }

        /// <summary>
        /// Result of polling Ready in DriverBufferReady: Ready ends a block capture, Failed takes
        /// the device offline, NotReady changes nothing.
        /// </summary>
        private enum ReadyState : short
        {
            Failed = -1,
            NotReady = 0,
            Ready = 1
        }

        /// <summary>
        /// Trigger source codes for SetTrigger; PS3000TriggerIndex returns AuxiliaryInput when no
        /// trigger source is set.
        /// </summary>
        private enum TriggerChannel : short
        {
            ChannelA = 0,
            ChannelB = 1,
            ChannelC = 2,
            ChannelD = 3,
            External = 4,
            AuxiliaryInput = 5
        }

        /// <summary>
        /// Keys for GetUnitInfo as used here: Calibration gives the model number and variant text,
        /// Variant2 gives the batch/serial pair, BatchAndSerial gives the numeric status and Driver
        /// gives the driver version.
        /// </summary>
        private enum UnitInfoKey : short
        {
            Variant2 = 4,
            Serial = 5,
            Driver = 0,
            BatchAndSerial = 6,
            Firmware = 2,
            DriverPath = 1,
            Calibration = 3
        }

        /// <summary>
        /// Asynchronous open of one unit that lets only one open run at a time across every PS3000
        /// instance, because the gate is static. The constructor waits for the gate and
        /// Dispose(true) releases it.
        /// </summary>
        private sealed class OpenOperation : AsyncOpenResult<PS3000>
        {
            /// <summary>
            /// Shared by all instances; guards driverOpenInProgress and carries the Wait/Pulse
            /// signalling between competing opens.
            /// </summary>
            private static readonly object lockObj = new();

            /// <summary>
            /// True from the moment an OpenOperation is constructed until it is disposed with
            /// disposing set.
            /// </summary>
            private static bool driverOpenInProgress;

            private bool disposed;

            /// <summary>
            /// Blocks the calling thread, releasing the lock while waiting, until no other open is
            /// in progress, then claims the gate. BeginOpen therefore can block until an earlier
            /// operation is disposed.
            /// </summary>
            internal OpenOperation(PS3000 dev)
                : base(dev)
            {
                lock (lockObj)
                {
                    while (driverOpenInProgress)
                        Monitor.Wait(lockObj);
                    driverOpenInProgress = true;
                }
            }

            /// <summary>
            /// The driver does not complete the open here; returning PendingCall leaves completion
            /// to GetOpenUnitProgress polling.
            /// </summary>
            protected override OpenResult OpenUnitAsync()
            {
                NativeMethods.OpenUnitAsync();
                return OpenResult.PendingCall;
            }

            /// <summary>
            /// Returns Pending while the driver is still opening. On completion the handle is
            /// stored on the device before it is validated, so even a failed open leaves the
            /// returned handle in Device.Handle.
            /// </summary>
            protected override ProgressResult GetOpenUnitProgress(out short progressPercent)
            {
                if ((bool)NativeMethods.OpenUnitProgress(out DriverHandle openedHandle, out progressPercent))
                {
                    base.Device.Handle = openedHandle;
                    DriverHandle driverHandle = base.Device.Handle;
                    // A closed or invalid handle means the driver finished without a usable unit,
                    // so the open is reported as Failed rather than Complete.
                    if (driverHandle.IsClosed)
                        return ProgressResult.Failed;
                    driverHandle = base.Device.Handle;
                    if (driverHandle.IsInvalid)
                        return ProgressResult.Failed;
                    return ProgressResult.Complete;
                }
                return ProgressResult.Pending;
            }

            /// <summary>
            /// Runs its body once. Only the disposing path clears the gate, under the lock, and
            /// pulses one thread blocked in the constructor, which then re-checks the flag and
            /// claims it.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        lock (lockObj)
                        {
                            disposed = true;
                            driverOpenInProgress = false;
                            Monitor.Pulse(lockObj);
                        }
                    }
                    else
                        disposed = true;
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// One input channel: keeps enabled state, probe, coupling and the selected driver range
        /// code, and raises events when Enabled or Probe change. PS3000ConfigureChannelsAndTrigger
        /// reads its coupling and range code when a capture starts.
        /// </summary>
        public sealed class PS3000Channel : IChannel, ITriggerSource, IProbeSource
        {
            /// <summary>
            /// Voltage ranges for models 3204, 3205 and 3206, ordered from narrowest to widest.
            /// </summary>
            private static readonly RangeD[] standardRanges;

            /// <summary>
            /// Ranges for models 3224, 3424 and 3425; it holds the same ten entries as
            /// standardRanges.
            /// </summary>
            private static readonly RangeD[] alternativeRanges;

            /// <summary>
            /// Ranges for models 3223 and 3423; same as standardRanges plus a final ±50 V entry.
            /// </summary>
            private static readonly RangeD[] extendedRanges;

            private readonly string name;

            /// <summary>
            /// Refers to one of the shared static tables, not a copy. The tables are ordered
            /// narrowest to widest, so AvailableRanges[^1] is the widest range.
            /// </summary>
            private readonly RangeD[] availableRanges;

            /// <summary>
            /// Empty array, so GetBuiltInProbe finds no match and returns null for every name.
            /// </summary>
            private readonly IProbe[] builtInProbes = Array.Empty<IProbe>();

            private bool enabled;

            private IProbe probe;

            private ChannelCouplings coupling;

            /// <summary>
            /// Range code used until Range is set; ResetAllChannels replaces it with the widest
            /// available range.
            /// </summary>
            private ChannelRange channelRange = ChannelRange.PS3000_100MV;

            /// <summary>
            /// Picks the range table from the model number; any model outside the eight listed
            /// throws NotSupportedException, the same set EndOpen accepts.
            /// </summary>
            internal PS3000Channel(int model, string name)
            {
                this.name = name;
                switch (model)
                {
                    case 3204:
                    case 3205:
                    case 3206:
                        availableRanges = standardRanges;
                        break;
                    case 3223:
                    case 3423:
                        availableRanges = extendedRanges;
                        break;
                    case 3224:
                    case 3424:
                    case 3425:
                        availableRanges = alternativeRanges;
                        break;
                    default:
                        throw new NotSupportedException("Channel ranges are not defined for model " + model);
                }
            }

            public event EventHandler ProbeChanged;

            public event EventHandler EnabledChanged;

            public string Name => name;

            public RangeD[] AvailableRanges => availableRanges;

            /// <summary>
            /// Raises EnabledChanged only when the value actually changes, so repeated Enable or
            /// Disable calls are silent.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    return enabled;
                }
                set
                {
                    if (enabled != value)
                    {
                        enabled = value;
                        OnEnabledChanged();
                    }
                }
            }

            /// <summary>
            /// Reads back through RangeTable from the stored code. Setting maps the requested range
            /// to the best matching driver code, so the value read back can differ from the value
            /// written.
            /// </summary>
            public RangeD Range
            {
                get
                {
                    return RangeTable.GetRange(GetChannelRange());
                }
                set
                {
                    SetInputRange(GetBestMatchingChannelRange(value));
                }
            }

            /// <summary>
            /// Reference comparison decides whether ProbeChanged fires; assigning the same probe
            /// again raises nothing.
            /// </summary>
            public IProbe Probe
            {
                get
                {
                    return probe;
                }
                set
                {
                    if (probe != value)
                    {
                        probe = value;
                        OnProbeChanged();
                    }
                }
            }

            /// <summary>
            /// Used when configuring the driver in PS3000ConfigureChannelsAndTrigger.
            /// </summary>
            internal ChannelRange GetChannelRange()
            {
                return channelRange;
            }

            private void SetInputRange(ChannelRange range)
            {
                channelRange = range;
            }

            /// <summary>
            /// Read at capture start: only DcCoupling sends a true dcCoupling flag to SetChannel;
            /// any other value sends false.
            /// </summary>
            internal ChannelCouplings GetCouplings()
            {
                return coupling;
            }

            private void SetCoupling(ChannelCouplings _coupling)
            {
                coupling = _coupling;
            }

            /// <summary>
            /// This overload always throws; only the RangeD overload below changes settings.
            /// </summary>
            public void SetInputRangeAndCoupling(ChannelRange channelRange, ChannelCouplings coupling)
            {
                throw new NotSupportedException("setInput by Range is supported only for advanced probes");
            }

            /// <summary>
            /// Sets the range through the Range setter, so the best-match lookup applies, then
            /// stores the coupling; nothing is sent to the driver until the next StartCapture.
            /// </summary>
            public void SetInputRangeAndCoupling(RangeD range, ChannelCouplings coupling)
            {
                Range = range;
                SetCoupling(coupling);
            }

            public void Enable()
            {
                Enabled = true;
            }

            public void Disable()
            {
                Enabled = false;
            }

            public IProbe GetBuiltInProbe(string name)
            {
                foreach (IProbe probe in builtInProbes)
                {
                    if (probe.Name == name)
                        return probe;
                }
                return null;
            }

            /// <summary>
            /// Clips the request against the widest available range with Intersection before
            /// looking up a driver code. With a probe set, the request is first passed through
            /// Probe.InvConvert so it is matched in input-side units, and a different RangeTable
            /// lookup is used.
            /// </summary>
            private ChannelRange GetBestMatchingChannelRange(RangeD range)
            {
                if (Probe == null)
                {
                    return RangeTable.FindIncludingRange(AvailableRanges[^1].Intersection(range));
                }
                return RangeTable.FindChannelRange(AvailableRanges[^1].Intersection(Probe.InvConvert(range)));
            }

            private void OnProbeChanged()
            {
                ProbeChanged?.Invoke(this, EventArgs.Empty);
            }

            private void OnEnabledChanged()
            {
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Fills the three range tables once, before any channel is constructed.
            /// </summary>
            static PS3000Channel()
            {
                standardRanges = new RangeD[10]
                {
                new RangeD(-0.02, 0.02),
                new RangeD(-0.05, 0.05),
                new RangeD(-0.1, 0.1),
                new RangeD(-0.2, 0.2),
                new RangeD(-0.5, 0.5),
                new RangeD(-1.0, 1.0),
                new RangeD(-2.0, 2.0),
                new RangeD(-5.0, 5.0),
                new RangeD(-10.0, 10.0),
                new RangeD(-20.0, 20.0)
                };
                extendedRanges = new RangeD[11]
                {
                new RangeD(-0.02, 0.02),
                new RangeD(-0.05, 0.05),
                new RangeD(-0.1, 0.1),
                new RangeD(-0.2, 0.2),
                new RangeD(-0.5, 0.5),
                new RangeD(-1.0, 1.0),
                new RangeD(-2.0, 2.0),
                new RangeD(-5.0, 5.0),
                new RangeD(-10.0, 10.0),
                new RangeD(-20.0, 20.0),
                new RangeD(-50.0, 50.0)
                };
                alternativeRanges = new RangeD[10]
                {
                new RangeD(-0.02, 0.02),
                new RangeD(-0.05, 0.05),
                new RangeD(-0.1, 0.1),
                new RangeD(-0.2, 0.2),
                new RangeD(-0.5, 0.5),
                new RangeD(-1.0, 1.0),
                new RangeD(-2.0, 2.0),
                new RangeD(-5.0, 5.0),
                new RangeD(-10.0, 10.0),
                new RangeD(-20.0, 20.0)
                };
            }
        }

        /// <summary>
        /// Holds sampling-rate index, sample count and aggregation factor for the device. Rates are
        /// stored as a power-of-two divisor index of MaxSamplingRateBlock, and the limits depend on
        /// how many channels are enabled.
        /// </summary>
        public sealed class PS3000TimeBase : ITimeBase
        {
            private readonly PS3000 device;

            /// <summary>
            /// Starts at the full memory length. The constructor reads device.capabilities, so
            /// EndOpen must assign capabilities before creating this object.
            /// </summary>
            private int count;

            private int aggregation;

            /// <summary>
            /// Driver timebase code; zero, the default, is the fastest index.
            /// </summary>
            private short rateIndex;

            public PS3000TimeBase(PS3000 device)
            {
                this.device = device;
                count = (int)device.capabilities.MemoryLength;
                aggregation = 1;
            }

            /// <summary>
            /// Low limit comes from the slowest index (High) and high limit from the fastest (Low).
            /// Example with MaxSamplingRateBlock 200 MHz and two enabled channels: fastest index 1
            /// gives 100 MHz, slowest index 31 gives 200e6/2^31, about 0.093 Hz.
            /// </summary>
            public RangeD RateLimits => new RangeD(IndexToRate(GetTimebase().High), IndexToRate(GetTimebase().Low));

            /// <summary>
            /// The setter rejects rates outside RateLimits, then stores the rounded power-of-two
            /// index, so the rate read back is the nearest reachable rate, not the value written.
            /// </summary>
            public double Rate
            {
                get
                {
                    return IndexToRate(GetRateCode());
                }
                set
                {
                    if (RateLimits.Excludes(value))
                        throw new ArgumentOutOfRangeException("value", "value cannot be excluded from RateLimits");
                    short index = RateToIndex(value);
                    if (GetRateCode() != index)
                        SetRateIndex(index);
                }
            }

            /// <summary>
            /// Memory is shared among enabled channels. Example: 524288 samples with two channels
            /// enabled gives an upper limit of 262144; with none enabled the divisor is clamped to
            /// 1.
            /// </summary>
            public RangeL CountLimits => new RangeL(0L, device.capabilities.MemoryLength / Math.Max(1, device.GetEnabledChannelCount()));

            /// <summary>
            /// The setter validates against CountLimits at the time it is set; enabling more
            /// channels later does not shrink a count already stored.
            /// </summary>
            public long Count
            {
                get
                {
                    return count;
                }
                set
                {
                    if (CountLimits.Excludes(value))
                        throw new ArgumentOutOfRangeException("value", "value cannot be excluded from CountLimits");
                    if (count != value)
                        count = (int)value;
                }
            }

            /// <summary>
            /// Valid range is 1 to the current Count; SetCaptureMode forces it back to 1 when
            /// switching to OnePass.
            /// </summary>
            public int Aggregation
            {
                get
                {
                    return aggregation;
                }
                set
                {
                    if (GetAggregationLimits().Excludes(value))
                        throw new ArgumentOutOfRangeException("value");
                    aggregation = value;
                }
            }

            internal short GetRateCode()
            {
                return rateIndex;
            }

            private void SetRateIndex(short index)
            {
                rateIndex = index;
            }

            private RangeI GetAggregationLimits()
            {
                return new RangeI(1, count);
            }

            /// <summary>
            /// Fastest allowed timebase index grows with the number of enabled channels among the
            /// first four: 0 or 1 enabled gives 0, 2 gives 1, 3 or 4 gives 2. The slowest index is
            /// 31 in every case.
            /// </summary>
            private RangeS GetTimebase()
            {
                int enabledChannelCount = 0;
                if (device.channels.Length != 0 && device.channels[0].Enabled)
                    enabledChannelCount++;
                if (device.channels.Length > 1 && device.channels[1].Enabled)
                    enabledChannelCount++;
                if (device.channels.Length > 2 && device.channels[2].Enabled)
                    enabledChannelCount++;
                if (device.channels.Length > 3 && device.channels[3].Enabled)
                    enabledChannelCount++;
                short fastestTimebase = enabledChannelCount switch
                {
                    0 => 0,
                    1 => 0,
                    2 => 1,
                    3 => 2,
                    4 => 2,
                    _ => throw new InvalidOperationException()
                };
                short slowestTimebase = 31;
                return new RangeS(fastestTimebase, slowestTimebase);
            }

            /// <summary>
            /// Unlike the Rate and Count setters, this does not check RateLimits or CountLimits. It
            /// rejects only counts above 2^31, and RateToIndex raises too fast a rate to the
            /// fastest allowed index.
            /// </summary>
            public void Set(double sampleRateInHz, long count)
            {
                if (count > Math.Pow(2.0, 31.0))
                    throw new ArgumentOutOfRangeException("count", "count is out of range (must be 2^31 or lower)");
                short rateIndex = RateToIndex(sampleRateInHz);
                SetRateIndex(rateIndex);
                this.count = (int)count;
            }

            /// <summary>
            /// Rate halves with each index step. Example: MaxSamplingRateBlock 100 MHz and index 2
            /// gives 100e6 / 4 = 25 MHz.
            /// </summary>
            private double IndexToRate(short index)
            {
                return device.capabilities.MaxSamplingRateBlock / Math.Pow(2.0, index);
            }

            /// <summary>
            /// Inverse of IndexToRate with rounding to the nearest index. Example: 100 MHz maximum
            /// and a request of 30 MHz gives log2(3.33), about 1.74, which rounds to index 2 (25
            /// MHz). A NaN rate, or an index faster than allowed, returns GetTimebase().Low.
            /// </summary>
            private short RateToIndex(double rate)
            {
                short index = (short)Math.Round(Math.Log(device.capabilities.MaxSamplingRateBlock / rate, 2.0));
                if (double.IsNaN(rate))
                    return GetTimebase().Low;
                if (index < GetTimebase().Low)
                    return GetTimebase().Low;
                return index;
            }
        }

        /// <summary>
        /// Plain holder for trigger settings; PS3000ConfigureChannelsAndTrigger translates them
        /// into one SetTrigger call at capture start.
        /// </summary>
        public sealed class PS3000Trigger : ITrigger
        {
            /// <summary>
            /// Shared marker source meaning no trigger; it is the default Source and is recognised
            /// by type checks throughout the device.
            /// </summary>
            public static readonly ITriggerSource NoTrigger = new NoTriggerTriggerSource();

            private ITriggerSource _source = NoTrigger;

            private TriggerThresholdDirection _triggerMode;

            private double _value;

            private readonly double _triggerDelay;

            private double _autoTriggerTimeMs;

            public ITriggerSource Source
            {
                get
                {
                    return _source;
                }
                set
                {
                    _source = value;
                }
            }

            public TriggerThresholdDirection Mode
            {
                get
                {
                    return _triggerMode;
                }
                set
                {
                    _triggerMode = value;
                }
            }

            public double Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                }
            }

            public double Delay => _triggerDelay;

            /// <summary>
            /// Stored as given; PS3000ConfigureChannelsAndTrigger multiplies it by 1000 and casts
            /// to short for the driver's autoTrigger argument.
            /// </summary>
            public double AutoTrigger
            {
                get
                {
                    return _autoTriggerTimeMs;
                }
                set
                {
                    _autoTriggerTimeMs = value;
                }
            }
        }

        private static readonly bool isInitializedSuccessfully;

        private static readonly StreamWriter logWriter;

        /// <summary>
        /// Minimum driver version; the instance constructor refuses to create a device when
        /// initialVersion is lower.
        /// </summary>
        private static readonly Version requiredVersion;

        /// <summary>
        /// Driver version read once in the static constructor; it stays null if reading failed, and
        /// the instance constructor then throws.
        /// </summary>
        private static readonly Version initialVersion;

        /// <summary>
        /// Device-event watcher for the PS3000 series; its connect and remove events are forwarded
        /// to the static OnConnection and OnRemoval events.
        /// </summary>
        private static VelbebexEvent me;

        /// <summary>
        /// Keeps the streaming callback delegate referenced by the object for its whole lifetime,
        /// so it is not collected while native code may still call it.
        /// </summary>
        private readonly StreamingCallback callbackStreamingNoAggregation;

        /// <summary>
        /// Latest unaggregated block per channel, written by the streaming callback and taken (then
        /// nulled) by RetrieveStreamedDataV2. Four slots because the callback and native calls
        /// address up to four channels.
        /// </summary>
        private readonly short[][] streamingDataA;

        /// <summary>
        /// Latest aggregated max/min pairs per channel, filled by the callback when Aggregation is
        /// above 1.
        /// </summary>
        private readonly RangeS[][] streamingDataR;

        private VelbebexDeviceInformation info;

        private VelbebexDeviceCapabilities capabilities;

        /// <summary>
        /// Set only by SetCaptureMode in the shown code; starts as None, matching the default
        /// OnePass capture mode.
        /// </summary>
        private StreamingMode mode;

        private PS3000Channel[] channels;

        private PS3000Trigger trigger;

        private PS3000TimeBase tb;

        private int model;

        /// <summary>
        /// Volatile because it is read from both polling and capture-control paths; while true,
        /// StopCapture returns early and DriverBufferReady skips the Ready poll.
        /// </summary>
        private volatile bool stopStreaming;

        /// <summary>
        /// Set by the streaming callback when the driver reports autoStop; RetrieveStreamedDataV2
        /// then calls StopCapture from managed code, outside the callback.
        /// </summary>
        private bool stopUnsafely;

        private bool disposed;

        private CaptureMode captureMode = CaptureMode.OnePass;

        /// <summary>
        /// Static events raised from the device-event watcher; each instance subscribes to
        /// OnRemoval in its constructor.
        /// </summary>
        public static event EventHandler OnConnection;

        public static event EventHandler OnRemoval;

        [DllImport("ps3000.dll", EntryPoint = "ps3000_apply_fix")]
        public static extern void ApplyFix(int fix, short value);

        public static string DriverFilename => FileName;

        public override Version DriverVersion => Version;

        public override VelbebexDeviceInformation Information => info;

        /// <summary>
        /// Reading State is not passive: in block mode while Running, DriverBufferReady polls the
        /// driver and may move the device to Connected or Offline and raise events. The setter
        /// raises HandleStateTransition only when the value changes.
        /// </summary>
        public override DeviceStates State
        {
            get
            {
                DriverBufferReady();
                return _state;
            }
            protected set
            {
                if (_state != value)
                {
                    _state = value;
                    HandleStateTransition(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// True only in Streaming mode, regardless of whether a capture is running.
        /// </summary>
        public override bool IsDataAvailable => mode == StreamingMode.Streaming;

        public override ITimeBase TimeBase => tb;

        public override ITrigger Trigger => trigger;

        public override IReadOnlyList<IChannel> Channel => channels.AsReadOnly();

        /// <summary>
        /// Requires a valid, open handle before SetCaptureMode checks the state and switches mode.
        /// </summary>
        public override CaptureMode CaptureMode
        {
            get
            {
                return captureMode;
            }
            set
            {
                CheckHandlePresence();
                SetCaptureMode(value);
            }
        }

        /// <summary>
        /// Reads the flag by calling ApplyFixEx with key 1 and value 65535 and treating any nonzero
        /// result as enabled. Setting true calls ApplyFixEx with value 0 and raises the
        /// license-state event; setting false does nothing.
        /// </summary>
        public override bool NvhEnabled
        {
            get
            {
                short num = 0;
                lock (BaseDevice.DriverLock)
                {
                    num = NativeMethods.ApplyFixEx(Handle, 1u, 65535);
                }
                return (uint)num > 0u;
            }
            set
            {
                if (value)
                {
                    lock (BaseDevice.DriverLock)
                    {
                        NativeMethods.ApplyFixEx(Handle, 1u, 0);
                    }
                }
                if (value)
                    OnLicenseStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Looks up the text stored under the Calibration key; any text not listed in
        /// VariantNameLookup throws.
        /// </summary>
        public DeviceVariant Variant => VariantNameLookup(DriverGetNodeComponent(UnitInfoKey.Calibration));

        /// <summary>
        /// Library file name with ".dll" appended, formatted for the current platform by
        /// VersionUtilities.
        /// </summary>
        public static string FileName => VersionUtilities.FormatPathForPlatform(LibraryName + ".dll");

        /// <summary>
        /// Queries the Driver key with handle 0, so it needs no opened unit. The static constructor
        /// calls it to fill initialVersion.
        /// </summary>
        public static Version Version
        {
            get
            {
                TryGetUnitInfo(new DriverHandle(0), out string versionText, UnitInfoKey.Driver);
                return VersionUtilities.ParseVersion(versionText);
            }
        }

        /// <summary>
        /// Runs once per process: locates the native library, hooks process exit, reads the driver
        /// version and creates the device-event watcher. Each step that can fail is caught so the
        /// type still loads; failures show up later as a null initialVersion or a null watcher.
        /// </summary>
        static PS3000()
        {
            requiredVersion = new Version(3, 2, 6, 0);
            NativeLibraryLocator.EnsureNativeLibrary(LibraryName);
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
            if (isInitializedSuccessfully)
            {
                try
                {
                    logWriter = new StreamWriter(typeof(PS3000).ToString() + ".txt");
                }
                catch (Exception)
                {
                    isInitializedSuccessfully = false;
                }
                if (isInitializedSuccessfully)
                {
                    try
                    {
                        AppDomain.CurrentDomain.DomainUnload += OnAppDomainUnload;
                    }
                    catch (Exception)
                    {
                        isInitializedSuccessfully = false;
                        logWriter?.Close();
                        logWriter = null;
                    }
                }
            }
            try
            {
                // A failure here is swallowed; initialVersion stays null and every later
                // constructor call throws ConverterDriverErrorException.
                initialVersion = Version;
            }
            catch (Exception)
            {
            }
            // Watcher creation failures, COM or otherwise, leave me null, so connect and removal
            // notifications are simply not raised.
            try
            {
                me = new VelbebexEvent([Velbebex.Interfaces.DalDefinitions.DeviceSeries.PS3000]);
                me.Connect += OnDeviceConnected;
                me.Remove += OnDeviceDisconnected;
            }
            catch (COMException)
            {
                me = null;
            }
            catch (Exception)
            {
                me = null;
            }
        }

        /// <summary>
        /// Refuses to build a device when the driver version could not be read or is below
        /// requiredVersion. The unit is not opened here; BeginOpen and EndOpen do that.
        /// </summary>
        public unsafe PS3000()
        {
            if (initialVersion == null)
                throw new ConverterDriverErrorException("Unable to open the driver " + FileName);
            if (initialVersion < requiredVersion)
                throw new ConverterDriverVersionException($"this driver has version {initialVersion} where {requiredVersion} was expected (file: {FileName})");
            callbackStreamingNoAggregation = PS3000_GetStreamingValuesNoAggregation;
            // Four slots regardless of the model, since the callback and the native calls address
            // channels A to D.
            streamingDataA = new short[4][];
            streamingDataR = new RangeS[4][];
            // Every instance subscribes to the static removal event, so any removal notification
            // makes each device Ping its own unit.
            OnRemoval += HandleRemoval;
        }

        ~PS3000()
        {
            Dispose();
        }

        /// <summary>
        /// Counts all channels; CountLimits uses it to divide memory among enabled channels.
        /// </summary>
        private int GetEnabledChannelCount()
        {
            int enabledCount = 0;
            for (int i = 0; i < channels.Length; i++)
                if (channels[i].Enabled)
                    enabledCount++;
            return enabledCount;
        }

        /// <summary>
        /// Sets Opening and returns the operation; the OpenOperation constructor may block until
        /// any other open in the process has been disposed.
        /// </summary>
        public AsyncOpenResult<PS3000> BeginOpen()
        {
            State = DeviceStates.Opening;
            return new OpenOperation(this);
        }

        /// <summary>
        /// Finishes an open started by BeginOpen on this same device. It maps the result to Closed
        /// or Connected, disposes the result to release the open gate, then reads model and serial
        /// data and builds per-model channels, capabilities, trigger and time base.
        /// </summary>
        public void EndOpen(AsyncOpenResult<PS3000> result)
        {
            if (result.Device != this)
                throw new ArgumentException("The result object must belong to this device", "result");
            if (!result.IsCompleted)
                throw new InvalidOperationException("Can't EndOpen for an AsyncOpenResult that is not completed");
            switch (result.GetState())
            {
                case AsyncOpenResult<PS3000>.States.Error:
                    State = DeviceStates.Closed;
                    break;
                case AsyncOpenResult<PS3000>.States.OspDone:
                    State = DeviceStates.Connected;
                    break;
            }
            // Disposing here releases the process-wide open gate before any early return, so a
            // failed open does not block later opens.
            result.Dispose();
            if (State != DeviceStates.Connected)
                return;
            try
            {
                // Model number is parsed from the Calibration key text, for example "3205" gives
                // 3205, and drives the hardware table below.
                model = int.Parse(DriverGetNodeComponent(UnitInfoKey.Calibration), CultureInfo.InvariantCulture);
                // Expects text such as batch/serial; element 0 becomes the batch and element 1 the
                // serial. Text without a slash makes the index throw, which the catch turns into
                // HandleClose.
                string[] batchAndSerial = DriverGetNodeComponent(UnitInfoKey.Variant2).Split('/');
                info = new VelbebexDeviceInformation("Velbebex Technology", model.ToString(CultureInfo.InvariantCulture), string.Empty, batchAndSerial[0], batchAndSerial[1], "Velbebex PS" + model.ToString());
            }
            catch (Exception)
            {
                // HandleClose sets Offline, closes and always throws, so the model table below
                // runs only after a successful parse.
                HandleClose(new ConverterException("Unable to initialize. The device does not seem to be responding."));
            }
            int memoryLength;
            int maxSamplingRate;
            int channelCount;
            // Per-model memory length, maximum block sampling rate and channel count. Four-channel
            // models are 3423, 3424 and 3425; all others listed have two channels.
            switch (model)
            {
                case 3204:
                    memoryLength = 262144;
                    channelCount = 2;
                    maxSamplingRate = 50000000;
                    break;
                case 3205:
                    memoryLength = 524288;
                    channelCount = 2;
                    maxSamplingRate = 100000000;
                    break;
                case 3206:
                    memoryLength = 1048576;
                    maxSamplingRate = 200000000;
                    channelCount = 2;
                    break;
                case 3223:
                case 3224:
                    memoryLength = 524288;
                    maxSamplingRate = 20000000;
                    channelCount = 2;
                    break;
                case 3423:
                case 3424:
                case 3425:
                    memoryLength = 524288;
                    maxSamplingRate = 20000000;
                    channelCount = 4;
                    break;
                default:
                    throw new NotSupportedException("PS" + info.ProductType + " is not supported");
            }
            // Capabilities must exist before PS3000TimeBase is constructed, because its
            // constructor reads MemoryLength.
            capabilities = new VelbebexDeviceCapabilities(memoryLength, maxSamplingRate);
            channels = new PS3000Channel[channelCount];
            trigger = new PS3000Trigger();
            tb = new PS3000TimeBase(this);
            for (int i = 0; i < channelCount; i++)
            {
                // Names run "Channel A", "Channel B" and so on, from 'A' plus the channel index.
                channels[i] = new PS3000Channel(model, "Channel " + (char)('A' + i));
            }
            // State is already Connected at this point, so this assignment raises no transition
            // event.
            State = DeviceStates.Connected;
        }

        /// <summary>
        /// Uses the LED-flash call as a liveness check only when Connected; a false return moves
        /// the device to Offline, which raises OnDisconnected.
        /// </summary>
        public override void Ping()
        {
            if (State != DeviceStates.Connected)
                return;
            try
            {
                bool responding = false;
                lock (BaseDevice.DriverLock)
                {
                    responding = (bool)NativeMethods.FlashLed(Handle);
                }
                if (!responding)
                    State = DeviceStates.Offline;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Acts only in states other than Closed, Offline and Connected, and only while
        /// stopStreaming is false. After stopping the driver it sets Connected, which raises
        /// OnConnected.
        /// </summary>
        public override void StopCapture()
        {
            if (State == DeviceStates.Closed)
                return;
            if (State == DeviceStates.Offline)
                return;
            if (State == DeviceStates.Connected)
                return;
            if (stopStreaming)
                return;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    NativeMethods.Stop(Handle);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            State = DeviceStates.Connected;
        }

        public override void CloseUnit()
        {
            lock (BaseDevice.DriverLock)
            {
                NativeMethods.CloseUnit(Handle);
            }
        }

        /// <summary>
        /// Tolerates a brief transition: if not yet Connected it waits 5 ms and checks once more
        /// before throwing.
        /// </summary>
        public override void DisableAllChannels()
        {
            CheckHandlePresence();
            if (State != DeviceStates.Connected)
            {
                Thread.Sleep(5);
                if (State != DeviceStates.Connected)
                    throw new InvalidOperationException("This operation is not allowed while the device is not connected");
            }
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i].Disable();
            }
        }

        /// <summary>
        /// Clears the probe before setting the range so the widest range (AvailableRanges[^1]) is
        /// matched without probe conversion, then disables the channel.
        /// </summary>
        public override void ResetAllChannels()
        {
            CheckHandlePresence();
            if (State != DeviceStates.Connected)
                throw new InvalidOperationException("This operation is not allowed while the device is in this state");
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i].Probe = null;
                channels[i].Range = channels[i].AvailableRanges[^1];
                channels[i].Disable();
            }
        }

        /// <summary>
        /// At least one of the first four channels must be enabled and the device must be
        /// Connected. Settings are always pushed to the driver before the capture starts, in the
        /// mode chosen by SetCaptureMode.
        /// </summary>
        public override void StartCapture()
        {
            CheckHandlePresence();
            if ((channels.Length == 0 || !channels[0].Enabled) && (channels.Length <= 1 || !channels[1].Enabled) && (channels.Length <= 2 || !channels[2].Enabled) && (channels.Length <= 3 || !channels[3].Enabled))
                throw new ConverterException("Cannot start capture without enabling channels");
            if (State != DeviceStates.Connected)
                throw new ConverterException("Cannot start capture in state different rather than Connected");
            PS3000ConfigureChannelsAndTrigger();
            if (mode == StreamingMode.None)
            {
                PS3000RunBlock();
                return;
            }
            if (mode == StreamingMode.Streaming)
            {
                PS3000RunStreaming();
                return;
            }
            if (mode == StreamingMode.Legacy)
            {
                PS3000RunVirtual();
                return;
            }
            throw new ConverterException("Device is not initialized in some operating mode");
        }

        /// <summary>
        /// OnePass returns block data once the capture is no longer Running. Streaming returns the
        /// latest callback block while Running in Streaming mode and the single stored buffer after
        /// it stops. Any other combination throws ConverterHasNoDataException or
        /// ConverterException.
        /// </summary>
        public override Signal[] GetData()
        {
            if (captureMode == CaptureMode.OnePass)
            {
                if (_state == DeviceStates.Running)
                    throw new ConverterBusyException();
                if (mode == StreamingMode.None)
                    return RetrieveStreamedData();
                throw new ConverterHasNoDataException();
            }
            if (captureMode == CaptureMode.Streaming)
            {
                if (State == DeviceStates.Running && mode == StreamingMode.Legacy)
                    return RetrieveLegacyStreamedData();
                if (mode == StreamingMode.Streaming)
                {
                    if (_state == DeviceStates.Running)
                        return RetrieveStreamedDataV2();
                    return RetrieveSingleBufferedData();
                }
                throw new ConverterHasNoDataException();
            }
            throw new ConverterException("Unsupported CaptureMode");
        }

        public override string ToString()
        {
            return $"Product type/Batch/Serial: [{model} {info.Batch} {info.Serial}]";
        }

        /// <summary>
        /// Runs once. When disposing, a running capture is stopped and the unit closed, and
        /// exceptions from either are swallowed so disposal itself does not throw.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    try
                    {
                        if (State == DeviceStates.Running)
                            StopCapture();
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            base.Dispose(disposing);
        }

        private static void OnDeviceConnected(object source, EventArgs e)
        {
            OnConnection?.Invoke(source, e);
        }

        private static void OnDeviceDisconnected(object source, EventArgs e)
        {
            OnRemoval?.Invoke(source, e);
        }

        /// <summary>
        /// Disposes the device-event watcher at process exit and ignores failures.
        /// </summary>
        private static void OnProcessExit(object sender, EventArgs e)
        {
            if (me != null)
            {
                try
                {
                    me.Dispose();
                    me = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Closes the log writer only if static initialisation marked logging as set up.
        /// </summary>
        private static void OnAppDomainUnload(object sender, EventArgs e)
        {
            if (!isInitializedSuccessfully)
                return;
            try
            {
                logWriter?.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Formats a pointer as an int in eight hex digits with a trailing space, for trace
        /// messages.
        /// </summary>
        private static unsafe string FormatPointer(void* pointer)
        {
            return $"{(int)pointer:X8} ";
        }

        /// <summary>
        /// Maps exact variant strings from the driver to DeviceVariant values; two different
        /// strings map to PS3006, and anything unlisted throws VariantNotSupportedException.
        /// </summary>
        private static DeviceVariant VariantNameLookup(string variantName)
        {
            switch (variantName)
            {
                case "PS3205/10ET":
                    return DeviceVariant.PS3004;
                case "PS3205B/10ET":
                    return DeviceVariant.PS3005;
                case "PS3206/10ET":
                    return DeviceVariant.PS3006;
                case "PS3006/10ET":
                    return DeviceVariant.PS3006;
                case "PS3203B/14ET":
                    return DeviceVariant.PS3002;
                case "PS3824A/TEST":
                    return DeviceVariant.PS3824A_TEST;
                case "PS3426/10ET":
                    return DeviceVariant.PS3426_10ET;
                default:
                    throw new VariantNotSupportedException(variantName, "Variant[" + variantName + "]:String not supported");
            }
        }

        /// <summary>
        /// Reads a finished block capture. The driver status is checked first, which can close the
        /// unit and throw, and tb.Count samples are then copied for the enabled channels.
        /// </summary>
        private Signal[] RetrieveStreamedData()
        {
            CheckAndSetDriverResultData();
            if (_state == DeviceStates.Running)
                throw new ConverterBusyException();
            int channelCount = channels.Length;
            // Four slots because GetValues always takes four buffers; disabled or absent channels
            // stay null.
            short[][] buffers = new short[4][];
            for (int i = 0; i < channelCount; i++)
            {
                if (channels[i].Enabled)
                    buffers[i] = new short[tb.Count];
            }
            int received = 0;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    received = NativeMethods.GetValues(Handle, buffers[0], buffers[1], buffers[2], buffers[3], out _, (int)tb.Count);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            // A short read is only a warning unless the driver status is Overheated or Ok, in
            // which case the device goes Offline and ConverterDisconnectedException is thrown.
            if (received != tb.Count)
            {
                Tracer.WriteWarning($"Probably something went wrong while acquiring data. Received {received} of {tb.Count} samples");
                DriverStatus status = DriverGetStatus();
                if (status == DriverStatus.Overheated)
                {
                    State = DeviceStates.Offline;
                    throw new ConverterDisconnectedException();
                }
                if (status == DriverStatus.Ok)
                {
                    State = DeviceStates.Offline;
                    throw new ConverterDisconnectedException();
                }
                Tracer.WriteWarning($"Probably something went wrong while acquiring data. Driver status: {status}");
            }
            SignalS[] signals = new SignalS[channels.Length];
            // Sample spacing in seconds, from the rounded power-of-two rate.
            double sampleInterval = 1.0 / tb.Rate;
            for (int j = 0; j < channelCount; j++)
            {
                if (channels[j].Enabled)
                {
                    // Each count is scaled by Range.Length / 65534. Example: a ±1 V range has
                    // length 2, so one count is 2/65534 V and a count of 32767 gives 1.0 V.
                    SignalS signalS = new SignalS(received, sampleInterval, channels[j].Range.Length / 65534.0, buffers[j]);
                    signalS.UnitX = StaticUnits.Time;
                    signalS.UnitY = StaticUnits.Voltage;
                    // A probe, when set, converts the signal in place from channel volts to
                    // probe-side units.
                    channels[j].Probe?.ConvertI(signalS);
                    signals[j] = signalS;
                }
            }
            return signals;
        }

        [Obsolete("Used only by Modes.LegacyStreaming, which is obsolete.")]
        private Signal[] RetrieveLegacyStreamedData()
        {
            CheckHandlePresence();
            if (mode != StreamingMode.Legacy)
                throw new ConverterException("Unexpected call to RetrieveLegacyStreamedData");
            int channelCount = channels.Length;
            for (int i = 0; i < channelCount; i++)
            {
                if (channels[i].Enabled)
                    streamingDataA[i] = new short[tb.Count];
            }
            while (State == DeviceStates.Running)
                Thread.Sleep(0);
            int received = 0;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    received = NativeMethods.GetValues(Handle, streamingDataA[0], streamingDataA[1], streamingDataA[2], streamingDataA[3], out _, (int)tb.Count);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            SignalS[] signals = new SignalS[channelCount];
            double sampleInterval = 1.0 / tb.Rate;
            for (int j = 0; j < channelCount; j++)
            {
                if (channels[j].Enabled)
                {
                    SignalS signalS = new SignalS(received, sampleInterval, channels[j].Range.Length / 65534.0, streamingDataA[j]);
                    signalS.UnitX = StaticUnits.Time;
                    signalS.UnitY = StaticUnits.Voltage;
                    signals[j] = signalS;
                }
            }
            return signals;
        }

        /// <summary>
        /// Returns the most recent streaming block for each enabled channel. GetStreamingLastValues
        /// is given the callback that fills streamingDataA or streamingDataR, and each slot is
        /// taken and cleared so the same block is not returned twice.
        /// </summary>
        private Signal[] RetrieveStreamedDataV2()
        {
            CheckAndSetDriverResultData();
            if (mode != StreamingMode.Streaming)
                throw new ConverterException("Invalid call to RetrieveStreamedDataV2");
            short lastValuesResult = 0;
            Signal[] signals = new Signal[channels.Length];
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    lastValuesResult = NativeMethods.GetStreamingLastValues(Handle, callbackStreamingNoAggregation);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            // Stops the capture here if the callback saw autoStop, because the callback itself
            // only sets the flag.
            if (stopUnsafely)
                StopCapture();
            if (tb.Aggregation == 1)
            {
                double sampleInterval = 1.0 / tb.Rate;
                for (int i = 0; i < signals.Length; i++)
                {
                    if (!channels[i].Enabled)
                        continue;
                    SignalS signalS;
                    short[] streamingDataA0 = null;
                    // A non-positive result from GetStreamingLastValues means no new data; an
                    // empty signal is returned for the channel instead.
                    if (lastValuesResult > 0)
                        streamingDataA0 = streamingDataA[i];
                    if (streamingDataA0 != null)
                    {
                        signalS = new SignalS(streamingDataA0, sampleInterval, channels[i].Range.Length / 65534.0);
                        streamingDataA[i] = null;
                    }
                    else
                        signalS = new SignalS(Array.Empty<short>(), sampleInterval, channels[i].Range.Length / 65534.0);
                    signalS.UnitX = StaticUnits.Time;
                    signalS.UnitY = StaticUnits.Voltage;
                    channels[i].Probe?.ConvertI(signalS);
                    signals[i] = signalS;
                }
            }
            else
            {
                // Each aggregated point covers Aggregation raw samples. Example: 1 MHz with
                // Aggregation 10 gives 10 µs between points.
                double sampleInterval = 1.0 / tb.Rate * tb.Aggregation;
                for (int j = 0; j < signals.Length; j++)
                {
                    if (!channels[j].Enabled)
                        continue;
                    SignalRS signalRS;
                    RangeS[] streamingDataR0 = null;
                    if (lastValuesResult > 0)
                        streamingDataR0 = streamingDataR[j];
                    if (streamingDataR0 != null)
                    {
                        // Each element is a max/min pair built by the callback, scaled with the
                        // same Range.Length / 65534 factor as unaggregated data.
                        signalRS = new SignalRS(streamingDataR0, sampleInterval, channels[j].Range.Length / 65534.0);
                        streamingDataR[j] = null;
                    }
                    else
                        signalRS = new SignalRS(Array.Empty<RangeS>(), sampleInterval, channels[j].Range.Length / 65534.0);
                    signalRS.UnitX = StaticUnits.Time;
                    signalRS.UnitY = StaticUnits.Voltage;
                    channels[j].Probe?.ConvertI(signalRS);
                    signals[j] = signalRS;
                }
            }
            return signals;
        }

        /// <summary>
        /// Reads the whole stored streaming buffer once streaming has stopped, starting from
        /// startTime, and caps each signal at tb.Count samples.
        /// </summary>
        private Signal[] RetrieveSingleBufferedData()
        {
            CheckHandlePresence();
            int channelCount = channels.Length;
            short[][] buffers = new short[4][];
            for (int i = 0; i < channelCount; i++)
            {
                if (channels[i].Enabled)
                    buffers[i] = new short[tb.Count];
            }
            // Reads _state directly instead of State and yields until another thread moves the
            // device out of Running.
            while (_state == DeviceStates.Running)
                Thread.Sleep(0);
            uint received = 0u;
            // Zero without a trigger source; otherwise trigger.Delay multiplied by 30000 is passed
            // as the start time.
            double startTime = trigger.Source is NoTriggerTriggerSource ? 0.0 : trigger.Delay * 30000.0;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    received = NativeMethods.GetStreamingValuesNoAggregation(Handle, ref startTime, buffers[0], buffers[1], buffers[2], buffers[3], out _, out _, out _, (uint)tb.Count);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            double sampleInterval = 1.0 / tb.Rate;
            SignalS[] signals = new SignalS[channels.Length];
            for (int j = 0; j < channels.Length; j++)
            {
                if (channels[j].Enabled)
                {
                    // Scale here is Range.High / 32767, which equals Range.Length / 65534 for
                    // symmetric ranges: ±1 V gives 1/32767 V per count either way.
                    SignalS signalS = new SignalS((int)Math.Min((long)received, tb.Count), sampleInterval, channels[j].Range.High / 32767.0, buffers[j]);
                    signalS.UnitX = StaticUnits.Time;
                    signalS.UnitY = StaticUnits.Voltage;
                    channels[j].Probe?.ConvertI(signalS);
                    signals[j] = signalS;
                }
            }
            return signals;
        }

        /// <summary>
        /// Native streaming callback: copies valueCount samples per channel out of the driver's
        /// buffers into new managed arrays. With Aggregation 1 it stores plain samples; otherwise
        /// it stores max/min pairs. Data arriving while the device is not Running is dropped.
        /// </summary>
        private unsafe void PS3000_GetStreamingValuesNoAggregation(short** overviewBuffers, short overflow, uint triggeredAt, short triggered, short autoStop, uint valueCount)
        {
            Tracer.WriteInfo($"PS3000_GetStreamingValuesNoAggregation(pChannels={FormatPointer(overviewBuffers)}, overflow={overflow}, triggeredAt={triggeredAt}, trigger={triggered}, autoStop={autoStop}, noOfSamplesAvailable={valueCount})");
            if (State != DeviceStates.Running)
                return;
            // Only records the autoStop request; stopping is left to RetrieveStreamedDataV2.
            if (Convert.ToBoolean(autoStop))
                stopUnsafely = true;
            if (tb.Aggregation == 1)
            {
                for (int channel = 0; channel < channels.Length; channel++)
                {
                    // The first buffer of each channel sits at channel*2; a null pointer clears
                    // that channel's slot so stale data is not returned.
                    short* buffer = overviewBuffers[channel * 2];
                    if (buffer == null)
                    {
                        streamingDataA[channel] = null;
                        continue;
                    }
                    short[] data = new short[(int)valueCount];
                    for (int index = 0; index < valueCount; index++)
                    {
                        data[index] = buffer[index];
                    }
                    streamingDataA[channel] = data;
                }
                return;
            }
            // With aggregation, the buffer at channel*2 supplies the high value and channel*2+1
            // the low value; if either is null the channel's slot is cleared.
            for (int channel = 0; channel < channels.Length; channel++)
            {
                short* maxBuffer = overviewBuffers[channel * 2];
                if (maxBuffer == null)
                {
                    streamingDataR[channel] = null;
                    continue;
                }
                short* minBuffer = overviewBuffers[channel * 2 + 1];
                if (minBuffer == null)
                {
                    streamingDataR[channel] = null;
                    continue;
                }
                RangeS[] data = new RangeS[(int)valueCount];
                for (int index = 0; index < valueCount; index++)
                {
                    data[index] = new RangeS(maxBuffer[index], minBuffer[index]);
                }
                streamingDataR[channel] = data;
            }
        }

        /// <summary>
        /// Pushes the channel settings to the driver in order A, B, C, D, stopping with
        /// ConverterException at the first failure. In block mode it then checks the timebase and
        /// count with GetTimebase, and finally sets the trigger.
        /// </summary>
        private void PS3000ConfigureChannelsAndTrigger()
        {
            bool value = false;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    // Channel A is always configured, enabled or not; B to D are configured only
                    // if the model has them, each nested inside the previous check.
                    value = (bool)NativeMethods.SetChannel(Handle, Definitions.Channel.ChannelA, (BOOL)channels[0].Enabled, (BOOL)(channels[0].GetCouplings() == ChannelCouplings.DcCoupling), channels[0].GetChannelRange());
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            if (!value)
                throw new ConverterException("Unexpected error while configuring the probe");
            if (channels.Length > 1)
            {
                try
                {
                    lock (BaseDevice.DriverLock)
                    {
                        value = (bool)NativeMethods.SetChannel(Handle, Definitions.Channel.ChannelB, (BOOL)channels[1].Enabled, (BOOL)(channels[1].GetCouplings() == ChannelCouplings.DcCoupling), channels[1].GetChannelRange());
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
                if (!value)
                    throw new ConverterException("Unexpected error while configuring the probe");
                if (channels.Length > 2)
                {
                    try
                    {
                        lock (BaseDevice.DriverLock)
                        {
                            value = (bool)NativeMethods.SetChannel(Handle, Definitions.Channel.ChannelC, (BOOL)channels[2].Enabled, (BOOL)(channels[2].GetCouplings() == ChannelCouplings.DcCoupling), channels[2].GetChannelRange());
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                    if (!value)
                        throw new ConverterException("Unexpected error while configuring the probe");
                    if (channels.Length > 3)
                    {
                        try
                        {
                            lock (BaseDevice.DriverLock)
                            {
                                value = (bool)NativeMethods.SetChannel(Handle, Definitions.Channel.ChannelD, (BOOL)channels[3].Enabled, (BOOL)(channels[3].GetCouplings() == ChannelCouplings.DcCoupling), channels[3].GetChannelRange());
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException(ex);
                        }
                        if (!value)
                            throw new ConverterException("Unexpected error while configuring the probe");
                    }
                }
            }
            // Only block capture validates the rate code and sample count with GetTimebase, using
            // oversample 1; the values it reports are discarded.
            if (mode == StreamingMode.None)
            {
                bool timebaseValue = false;
                try
                {
                    lock (BaseDevice.DriverLock)
                    {
                        timebaseValue = (bool)NativeMethods.GetTimebase(Handle, tb.GetRateCode(), (int)tb.Count, out _, out _, 1, out _);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
                if (!timebaseValue)
                    throw new ConverterException("Unexpected error while invoking PS3000_GetTimebase");
            }
            TriggerThresholdDirection direction = trigger.Mode;
            short delay = TriggerDelayCompensation();
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    // AutoTrigger is multiplied by 1000 and cast to short. With no trigger source
                    // the source code is AuxiliaryInput and the threshold is 0.
                    value = (bool)NativeMethods.SetTrigger(Handle, PS3000TriggerIndex(), PS3000TriggerThreshold(), direction, delay, (short)(trigger.AutoTrigger * 1000.0));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            if (!value)
                throw new ConverterException("Unexpected error while invoking PS3000_Trigger");
        }

        /// <summary>
        /// Turns trigger.Delay into a signed percentage of the capture window, negated. Example:
        /// Count 1000 at 1 MHz is a 1 ms window, so a 0.5 ms delay gives -50. Values outside ±100
        /// throw.
        /// </summary>
        private short TriggerDelayCompensation()
        {
            double delayPercent = -(100.0 * trigger.Delay / (tb.Count / tb.Rate));
            if (delayPercent < -100.0)
                throw new ConverterException("trigger delay is out of range");
            if (delayPercent > 100.0)
                throw new ConverterException("trigger delay is out of range");
            return (short)delayPercent;
        }

        /// <summary>
        /// Converts the threshold voltage into driver counts relative to the source channel's
        /// range. Example: 0.5 V on a ±1 V range gives 0.5 × 32767 = 16383.5, truncated to 16383.
        /// Values outside the range throw, and non-channel sources other than no-trigger are not
        /// supported.
        /// </summary>
        private short PS3000TriggerThreshold()
        {
            ITriggerSource source = trigger.Source;
            if (source == null || source is NoTriggerTriggerSource)
                return 0;
            if (source is IChannel channel)
            {
                if (channel.Range.Excludes(trigger.Value))
                    throw new ConverterException("Invalid trigger threshold value. Threshold value is out of range " + channel.Range?.ToString());
                return (short)(trigger.Value / channel.Range.High * 32767.0);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Matches a channel source by reference against this device's channels; a channel of
        /// another device throws. No source maps to AuxiliaryInput and an ExternalTrigger to
        /// External.
        /// </summary>
        private TriggerChannel PS3000TriggerIndex()
        {
            ITriggerSource source = trigger.Source;
            if (source is PS3000Channel val)
            {
                if (channels.Length != 0 && val == channels[0])
                    return TriggerChannel.ChannelA;
                if (channels.Length > 1 && val == channels[1])
                    return TriggerChannel.ChannelB;
                if (channels.Length > 2 && val == channels[2])
                    return TriggerChannel.ChannelC;
                if (channels.Length > 3 && val == channels[3])
                    return TriggerChannel.ChannelD;
                throw new ArgumentException("Invalid trigger source, must be one of the two probes.", "Unrecognized trigger source declared: [" + source.ToString() + "]");
            }
            if (source == null || source is NoTriggerTriggerSource)
                return TriggerChannel.AuxiliaryInput;
            if (source is ExternalTrigger)
                return TriggerChannel.External;
            throw new ArgumentException("Invalid trigger source, must be one of the two probes.", "Unrecognized trigger source declared: [" + source.ToString() + "]");
        }

        /// <summary>
        /// Starts a block capture of tb.Count samples at the stored rate code with oversample 1. On
        /// failure, an overheated unit goes Offline and throws ConverterDisconnectedException; any
        /// other status is logged and ArgumentOutOfRangeException is thrown.
        /// </summary>
        private void PS3000RunBlock()
        {
            bool value = false;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    value = (bool)NativeMethods.RunBlock(Handle, (int)tb.Count, tb.GetRateCode(), 1, out _);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            if (!value)
            {
                DriverStatus status = DriverGetStatus();
                if (status == DriverStatus.Overheated)
                {
                    State = DeviceStates.Offline;
                    throw new ConverterDisconnectedException();
                }
                Tracer.WriteWarning($"Unable to start the block capture, driver status: {status}");
                throw new ArgumentOutOfRangeException();
            }
            // Moving to Running raises OnStateRunning and makes later State reads poll Ready for
            // completion.
            State = DeviceStates.Running;
        }

        /// <summary>
        /// Starts streaming at the interval 1/Rate, choosing the driver's reported time unit from
        /// the SI prefix of that interval. A nanosecond-scale interval is sent in femtoseconds with
        /// the value multiplied by 1000; prefixes beyond the handled set throw.
        /// </summary>
        private void PS3000RunStreaming()
        {
            bool started = false;
            try
            {
                // Cleared before each start so an autoStop seen in a previous run does not stop
                // this one.
                stopUnsafely = false;
                SIUnit interval = new SIUnit(1.0 / tb.Rate);
                Definitions.ReportedTimeUnits units = Definitions.ReportedTimeUnits.NanoSeconds;
                uint sampleInterval = (uint)Math.Round(interval.Value * interval.Prefix.InvScale * 1000.0);
                if (interval.Prefix != SIPrefix.Micro)
                {
                    if (interval.Prefix == SIPrefix.Nano)
                    {
                        units = Definitions.ReportedTimeUnits.FemtoSeconds;
                        sampleInterval *= 1000u;
                    }
                    else if (interval.Prefix == SIPrefix.Milli)
                        units = Definitions.ReportedTimeUnits.MicroSeconds;
                    else if (interval.Prefix == SIPrefix.NoPrefix)
                        units = Definitions.ReportedTimeUnits.MilliSeconds;
                    else if (interval.Prefix == SIPrefix.Kilo)
                        units = Definitions.ReportedTimeUnits.Seconds;
                    else
                        throw new ConverterException("Unsupported sampling rate " + new Frequency(tb.Rate).ToString() + " for streaming");
                }
                // The driver stops on its own in OnePass mode, or whenever a trigger source is
                // set.
                bool autoStop = captureMode == CaptureMode.OnePass || !(trigger.Source is NoTriggerTriggerSource);
                lock (BaseDevice.DriverLock)
                {
                    // OnePass asks for one aggregate of Count samples with an overview buffer of
                    // 1. Streaming aggregates Aggregation samples with a buffer of Count /
                    // Aggregation entries. Example: Count 10000, Aggregation 10 gives a buffer of
                    // 1000.
                    started = (bool)NativeMethods.RunStreamingNs(Handle, sampleInterval, units, (uint)tb.Count, (BOOL)autoStop, (uint)(captureMode == CaptureMode.OnePass ? tb.Count : tb.Aggregation), (uint)Math.Max(1, captureMode == CaptureMode.OnePass ? 1 : tb.Count / tb.Aggregation));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            if (!started)
            {
                CheckAndSetDriverResultData();
                throw new ArgumentOutOfRangeException();
            }
            State = DeviceStates.Running;
        }

        [Obsolete("Used only by Modes.LegacyStreaming, which is obsolete.")]
        private void PS3000RunVirtual()
        {
            CheckHandlePresence();
            bool windowed = false;
            bool value = false;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    value = (bool)NativeMethods.RunStreaming(Handle, (short)(1000.0 / tb.Rate), (int)tb.Count, (BOOL)windowed);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            if (!value)
            {
                CheckAndSetDriverResultData();
                throw new ArgumentOutOfRangeException();
            }
            State = DeviceStates.Running;
        }

        /// <summary>
        /// Returns the text for one unit-info key, or an empty string when the driver call reports
        /// failure; native exceptions go through HandleException and end in a throw.
        /// </summary>
        private string DriverGetNodeComponent(UnitInfoKey info)
        {
            string value = string.Empty;
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    TryGetUnitInfo(Handle, out value, info);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return value;
        }

        /// <summary>
        /// Parses the numeric text from the BatchAndSerial key as a status code; empty or
        /// non-numeric text becomes ConverterDriverException.
        /// </summary>
        private DriverStatus DriverGetStatus()
        {
            try
            {
                return (DriverStatus)(short)int.Parse(DriverGetNodeComponent(UnitInfoKey.BatchAndSerial), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new ConverterDriverException("Unable to retrieve product model from driver");
            }
        }

        /// <summary>
        /// Called by every State read. It only acts while Running in block mode: it polls Ready,
        /// moves to Connected and raises OnDataReady when data is ready, or goes Offline on
        /// failure. Legacy mode throws NotSupportedException and streaming mode does nothing here.
        /// </summary>
        private void DriverBufferReady()
        {
            if (_state != DeviceStates.Running)
                return;
            if (mode == StreamingMode.None)
            {
                if (stopStreaming)
                    return;
                try
                {
                    ReadyState val = ReadyState.NotReady;
                    lock (BaseDevice.DriverLock)
                    {
                        val = NativeMethods.Ready(Handle);
                    }
                    if (val == ReadyState.Failed)
                    {
                        State = DeviceStates.Offline;
                    }
                    else if (val == ReadyState.Ready)
                    {
                        State = DeviceStates.Connected;
                        OnDataReady(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
            else if (mode == StreamingMode.Legacy)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Raises one event for the new state. Offline is checked on the field, while Connected and
        /// Running go through the State getter, which can poll the driver first.
        /// </summary>
        private void HandleStateTransition(object sender, EventArgs e)
        {
            if (_state == DeviceStates.Offline)
            {
                OnDisconnected(sender, e);
                return;
            }
            if (State == DeviceStates.Connected)
            {
                OnConnected(sender, e);
                return;
            }
            if (State == DeviceStates.Running)
                OnStateRunning(sender, e);
        }

        /// <summary>
        /// Response to a removal notification: pings the unit so a lost device goes Offline, and
        /// swallows any exception from the ping.
        /// </summary>
        private void HandleRemoval(object sender, EventArgs e)
        {
            try
            {
                Ping();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Invalid handle means the unit was lost (Offline, ConverterDisconnectedException); a
        /// closed handle means it was closed (Closed, ConverterNotFoundException).
        /// </summary>
        private void CheckHandlePresence()
        {
            if (Handle.IsInvalid)
            {
                State = DeviceStates.Offline;
                throw new ConverterDisconnectedException();
            }
            if (Handle.IsClosed)
            {
                State = DeviceStates.Closed;
                throw new ConverterNotFoundException();
            }
        }

        /// <summary>
        /// Acts on the driver status: Overheated stops any capture and goes Offline, Ok changes
        /// nothing, and every other listed status closes the unit. The final handle check then
        /// throws if the handle is invalid or closed by this point.
        /// </summary>
        private void CheckAndSetDriverResultData()
        {
            switch (DriverGetStatus())
            {
                case DriverStatus.Overheated:
                    if (State == DeviceStates.Running)
                        StopCapture();
                    State = DeviceStates.Offline;
                    break;
                case DriverStatus.Idle:
                case DriverStatus.Disconnected:
                case DriverStatus.Busy:
                case DriverStatus.Faulted:
                case DriverStatus.Unknown:
                    Close();
                    break;
                case DriverStatus.Missing:
                    Close();
                    break;
            }
            CheckHandlePresence();
        }

        /// <summary>
        /// Always throws. A missing library or missing entry point closes the device and throws the
        /// matching converter exception; any other exception is rethrown.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if (ex is DllNotFoundException)
                HandleClose(new ConverterDriverNotFoundException());
            else if (ex is EntryPointNotFoundException)
                HandleClose(new ConverterDriverVersionException());
            else
                throw ex;
        }

        /// <summary>
        /// Sets Offline before Close so disconnect listeners run, then throws the given exception.
        /// </summary>
        private void HandleClose(Exception ex)
        {
            State = DeviceStates.Offline;
            Close();
            throw ex;
        }

        /// <summary>
        /// Switching is allowed only while Connected and does nothing when the mode is unchanged.
        /// OnePass resets Aggregation to 1 and selects block capture; Streaming selects the
        /// streaming driver path.
        /// </summary>
        private void SetCaptureMode(CaptureMode captureMode)
        {
            if (this.captureMode == captureMode)
                return;
            if (State != DeviceStates.Connected)
                throw new NotSupportedException("CaptureMode cannot be changed in state other than Connected");
            if (captureMode == CaptureMode.OnePass)
            {
                tb.Aggregation = 1;
                this.captureMode = captureMode;
                mode = StreamingMode.None;
                return;
            }
            if (captureMode == CaptureMode.Streaming)
            {
                this.captureMode = captureMode;
                mode = StreamingMode.Streaming;
                return;
            }
            throw new ArgumentException("Value is invalid for CaptureMode", "value");
        }

        /// <summary>
        /// Uses an 80-character buffer; a zero return from the driver yields an empty string and
        /// false.
        /// </summary>
        private static bool TryGetUnitInfo(DriverHandle handle, out string value, UnitInfoKey info)
        {
            StringBuilder builder = new StringBuilder(80);
            bool result = Convert.ToBoolean(NativeMethods.GetUnitInfo(handle, builder, (short)builder.Capacity, info));
            value = result ? builder.ToString() : string.Empty;
            return result;
        }
    }
}
