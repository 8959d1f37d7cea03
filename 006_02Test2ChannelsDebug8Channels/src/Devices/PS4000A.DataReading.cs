/*
 * Runs the data-acquisition side of the PS4000A device: it arms block or streaming captures,
 * registers per-channel sample buffers with the driver, reads samples back and turns them into
 * time-scaled signals, and reads driver info strings. Every driver call here is made under
 * DriverLock, and its status passes through CheckDriverStatus. Most failures go to
 * HandleDriverException. Buffers must be registered before the run or fetch call that fills them:
 * ArmCapture registers and then starts streaming, ReadPinnedSignals registers pinned arrays and
 * fetches synchronously, and ReadSignals either polls a running stream or registers buffers and
 * fetches asynchronously. The fields channels, timeBase, pinnedBuffers, channelBuffers and State
 * carry settings and results between these methods.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using QuavoRix;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Probes;
using Velbebex.Devices.Triggers;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using static Velbebex.Common.DalDefinitions.Definitions;

#endregion



namespace Velbebex.Devices
{
    #region

    public sealed partial class PS4000A : BaseDevice, IDeviceDriver, IProbeInteractionDevice
    {
        #region State

        /// <summary>
        /// Starts a block run using the pre-trigger count, post-trigger count and timebase index
        /// from timeBase, with ReadCallbacks as the completion callback. State becomes Running only
        /// when the driver returns Ok; any other status drops it back to PingSucceeded.
        /// </summary>
        private void UpdateState()
        {
            CheckHandleState();
            try
            {
                int timeIndisposed;
                lock (DriverLock)
                    State = CheckDriverStatus(DriverApi.RunBlock(Handle, timeBase.GetPreTriggerCount(),
                        timeBase.GetPostTriggerCount(), timeBase.GetTimebaseIndex(), out timeIndisposed,
                        MinValueCode, ReadCallbacks, IntPtr.Zero)) == StandardDriverStatusCode.Ok
                        ? DeviceStates.Running
                        : DeviceStates.PingSucceeded;
            }
            catch (ConverterException)
            {
                // ConverterException is rethrown unchanged, so only other exception types reach
                // HandleDriverException.
                throw;
            }
            catch (Exception ex)
            {
                HandleDriverException(ex);
            }
        }

        #endregion State

        #region Capture

        /// <summary>
        /// Registers a buffer for every channel and then starts streaming. A non-Ok status at any
        /// step throws, and the outer catch passes it to HandleDriverException, so State is set to
        /// Running only if every call succeeded.
        /// </summary>
        private void ArmCapture()
        {
            uint sampleInterval = 0;
            var range = (SIUnit)null;
            var unit = ReportedTimeUnits.NanoSeconds;
            var status = StandardDriverStatusCode.Ok;
            try
            {
                #region Channels

                lock (DriverLock)
                    for (var i = 0; i < channels.Length; i++)
                    {
                        // Aggregate downsampling is requested whenever more than one raw sample is
                        // combined into one output point.
                        var timeBaseType = timeBase.Aggregation > 1
                            ? DownSamplingMode.Aggregate
                            : DownSamplingMode.None;
                        if (channels[i].Enabled)
                        {
                            if (timeBase.Aggregation == 1)
                            {
                                // Without aggregation, one array of timeBase.Count samples is
                                // pinned and registered per channel.
                                pinnedBuffers[i] = new ChannelBuffer<PinnedArray<short>>(
                                    new PinnedArray<short>((int)timeBase.Count));
                                status = CheckDriverStatus(GetValues(Handle,
                                    (Channel)i, pinnedBuffers[i].First.Target, BufferLength, timeBaseType));
                            }
                            else
                            {
                                // With aggregation, the driver fills two arrays per channel, First
                                // and Second, so both are pinned and registered together through
                                // GetValuesRange.
                                pinnedBuffers[i] = new ChannelBuffer<PinnedArray<short>>(
                                    new PinnedArray<short>((int)timeBase.Count),
                                    new PinnedArray<short>((int)timeBase.Count));
                                status = CheckDriverStatus(GetValuesRange(Handle,
                                    (Channel)i, pinnedBuffers[i].First.Target,
                                    pinnedBuffers[i].Second.Target, timeBaseType));
                            }
                        }
                        else
                            status = CheckDriverStatus(GetValues(Handle,
                                (Channel)i, null, BufferLength, timeBaseType));

                        // Disabled channels are registered with a null buffer, so their status is
                        // checked here too.
                        if (status != StandardDriverStatusCode.Ok)
                            throw new ConverterDriverErrorException(status.ToString());
                    }

                #endregion Channels

                #region Time Base

                // The prefix of the sample period decides both the interval value and the time
                // unit reported to the driver. Micro and Milli periods are multiplied by
                // ActiveMicroSeconds, while Nano and unprefixed periods are not. A Kilo period
                // sets only the unit and leaves sampleInterval at 0. Any other prefix throws.
                range = new SIUnit(1.0 / timeBase.Rate);
                if (range.Prefix == SIPrefix.Micro)
                {
                    sampleInterval =
                        (uint)Math.Round(range.Value * range.Prefix.InvScale * ActiveMicroSeconds);
                    unit = ReportedTimeUnits.NanoSeconds;
                }
                else if (range.Prefix == SIPrefix.Nano)
                {
                    sampleInterval = (uint)Math.Round(range.Value * range.Prefix.InvScale);
                    unit = ReportedTimeUnits.NanoSeconds;
                }
                else if (range.Prefix == SIPrefix.Milli)
                {
                    sampleInterval =
                        (uint)Math.Round(range.Value * range.Prefix.InvScale * ActiveMicroSeconds);
                    unit = ReportedTimeUnits.MicroSeconds;
                }
                else if (range.Prefix == SIPrefix.NoPrefix)
                {
                    sampleInterval = (uint)Math.Round(range.Value * range.Prefix.InvScale);
                    unit = ReportedTimeUnits.Seconds;
                }
                else if (range.Prefix == SIPrefix.Kilo)
                    unit = ReportedTimeUnits.MinutesSeconds;
                else
                    throw new ConverterException($"{nameof(SIPrefix)} \"{new Frequency(timeBase.Rate)}\" " +
                                                 $"is currently not supported by the driver/converter");

                // Streaming stops by itself in Single mode, or when a real trigger source is
                // configured.
                var autoStop = captureMode == CaptureMode.Single ||
                               !(autoTrigger.Source is NoTriggerTriggerSource);
                // sampleInterval is passed by ref, so the driver can write back the interval it
                // actually uses. The overview buffer size is at least MinimumOverviewBufferSize.
                // For example, a continuous capture with Count 1000 and Aggregation 10 asks for
                // 100 points, or for the minimum if that is larger.
                lock (DriverLock)
                    status = CheckDriverStatus(DriverApi.RunStreaming(Handle, ref sampleInterval, unit,
                        (uint)timeBase.GetPreTriggerCount(), (uint)timeBase.GetPostTriggerCount(),
                        (short)(autoStop ? 1 : 0),
                        captureMode == CaptureMode.Single ? (uint)timeBase.Count : (uint)timeBase.Aggregation,
                        timeBase.Aggregation > 1 ? DownSamplingMode.Aggregate : DownSamplingMode.None,
                        (uint)Math.Max(MinimumOverviewBufferSize,
                            captureMode == CaptureMode.Single ? 1 : timeBase.Count / timeBase.Aggregation)));

                if (status != StandardDriverStatusCode.Ok)
                    throw new ConverterDriverErrorException(status.ToString());
                State = DeviceStates.Running;

                #endregion Time Base
            }
            catch (Exception ex)
            {
                HandleDriverException(ex);
            }
        }

        #endregion Capture

        #region Read

        /// <summary>
        /// Fetches a finished capture into managed arrays that are pinned with GCHandle for the
        /// duration of the driver fetch, then builds one SignalS per enabled channel. Disabled
        /// channels leave null entries in the returned array.
        /// </summary>
        private Signal[] ReadPinnedSignals()
        {
            var channelCount = channels.Length;
            var aggregation = (uint)timeBase.Aggregation;
            var timeBaseType = aggregation > 1 ? DownSamplingMode.Aggregate : DownSamplingMode.None;
            var values = new short[channelCount][];
            var handleValues = new GCHandle[channelCount];

            #region Channels

            for (var i = 0; i < channelCount; i++)
                if (channels[i].Enabled)
                {
                    values[i] = new short[timeBase.Count];
                    // Pinning keeps the array from moving while the driver holds its address
                    // between registration and the GetValues fetch below.
                    handleValues[i] = GCHandle.Alloc(values[i], GCHandleType.Pinned);
                    try
                    {
                        lock (DriverLock)
                            CheckDriverStatus(GetValues(Handle, (Channel)i, values[i],
                                BufferLength, timeBaseType));
                    }
                    catch (Exception ex)
                    {
                        // When registration fails, only the handles of channels before i are
                        // released here.
                        for (var j = 0; j < i; j++)
                            if (channels[j].Enabled && handleValues[j].IsAllocated)
                                handleValues[j].Free();
                        HandleDriverException(ex);
                    }
                }

            #endregion Channels

            #region Buffer Measurement

            // The sample count rounds up. For example, Count 1000 with Aggregation 3 gives 333
            // plus one partial block, which is 334.
            var sampleCount = (uint)timeBase.Count / aggregation;
            if (timeBase.Count % timeBase.Aggregation > 0)
                sampleCount += 1;
            try
            {
                lock (DriverLock)
                {
                    // Fetches from start index 0. sampleCount is passed by ref, and the driver may
                    // lower it to the number of samples it actually delivered.
                    CheckDriverStatus(DriverApi.GetValues(Handle, 0, ref sampleCount, aggregation,
                        timeBaseType, MinValueCode, out var overflow));
                    CheckDriverStatus(DriverApi.GetTriggerTimeOffset64(Handle, out var triggerTime,
                        out var timeUnit, MinValueCode));
                }
            }
            catch (Exception ex)
            {
                HandleDriverException(ex);
            }
            finally
            {
                // The finally block unpins every allocated handle whether the fetch succeeded or
                // failed. By this point the driver has written into the arrays.
                for (var i = 0; i < channelCount; i++)
                    if (channels[i].Enabled && handleValues[i].IsAllocated)
                        handleValues[i].Free();
            }

            #endregion Buffer Measurement

            #region Format

            var signals = new SignalS[channels.Length];
            // Seconds per output point. For example, a rate of 1e6 with Aggregation 4 gives 4e-6.
            var horizontalResolution = 1.0 / timeBase.Rate * timeBase.Aggregation;
            // Moves the time axis left by one interval less than the pre-trigger count. For
            // example, 100 pre-trigger samples at 4e-6 s give an offset of -396e-6 s.
            var horizontalOffset = -(horizontalResolution * (timeBase.GetPreTriggerCount() - 1));

            for (var i = 0; i < channelCount; i++)
            {
                ref var chn = ref channels[i];
                if (!chn.Enabled)
                    continue;
                // The divisor scales raw counts by the ratio of the channel's hardware range
                // length to ActiveRange.
                double channelDivisor = chn.HardwareRange.Length / ActiveRange;
                // The signal length comes from the sampleCount reported by the driver, not from
                // the allocated array length.
                var ss = new SignalS((int)sampleCount, horizontalResolution, channelDivisor, values[i])
                {
                    UnitX = StaticUnits.Time,
                    UnitY = StaticUnits.Voltage
                };
                chn.Probe?.ConvertI(ss);
                ss.OffsetX = horizontalOffset;
                signals[i] = ss;
            }

            return signals;

            #endregion Format
        }

        /// <summary>
        /// Collects the latest data into SignalS values when there is no aggregation, or into
        /// min/max SignalRS values otherwise. While the device is Running it only polls the stream.
        /// Otherwise it registers buffers and requests an asynchronous fetch. Both paths pass
        /// CompletionCallbacks to the driver.
        /// </summary>
        private Signal[] ReadSignals()
        {
            #region Init

            StandardDriverStatusCode status;
            var channelCount = channels.Length;
            var aggregation = (uint)timeBase.Aggregation;
            var timeBaseType = aggregation > 1 ? DownSamplingMode.Aggregate : DownSamplingMode.None;
            // Rounded up the same way as in ReadPinnedSignals.
            var dataCount = (uint)timeBase.Count / aggregation;
            if (timeBase.Count % timeBase.Aggregation > 0)
                dataCount += 1;

            // The formatting step treats a null buffer as no data. Clearing the buffers here keeps
            // samples from an earlier read from being reported again if nothing refills them.
            for (var i = 0; i < channels.Length; i++)
            {
                channelBuffers[i].First = null;
                channelBuffers[i].Second = null;
            }

            #endregion Init

            #region Data Measure

            if (State == DeviceStates.Running)
            {
                try
                {
                    lock (DriverLock)
                        status = CheckDriverStatus(DriverApi.GetStreamingLatestValues(Handle,
                            CompletionCallbacks, IntPtr.Zero));
                }
                catch (Exception ex)
                {
                    HandleDriverException(ex);
                }
            }
            else
            {
                #region Data Pointers

                // Buffer registration repeats the scheme used in ArmCapture, since a stopped
                // device needs buffers in place before the fetch.
                try
                {
                    lock (DriverLock)
                        for (var i = 0; i < channels.Length; i++)
                        {
                            if (channels[i].Enabled)
                            {
                                if (timeBase.Aggregation == 1)
                                {
                                    pinnedBuffers[i] = new ChannelBuffer<PinnedArray<short>>(
                                        new PinnedArray<short>((int)timeBase.Count));
                                    status = CheckDriverStatus(GetValues(Handle,
                                        (Channel)i, pinnedBuffers[i].First.Target, BufferLength,
                                        timeBaseType));
                                }
                                else
                                {
                                    pinnedBuffers[i] = new ChannelBuffer<PinnedArray<short>>(
                                        new PinnedArray<short>((int)timeBase.Count),
                                        new PinnedArray<short>((int)timeBase.Count));
                                    status = CheckDriverStatus(GetValuesRange(Handle,
                                        (Channel)i, pinnedBuffers[i].First.Target,
                                        pinnedBuffers[i].Second.Target, timeBaseType));
                                }
                            }
                            else
                            {
                                status = CheckDriverStatus(GetValues(Handle,
                                    (Channel)i, null, BufferLength, timeBaseType));
                            }

                            if (status != StandardDriverStatusCode.Ok)
                                throw new ConverterDriverErrorException(status.ToString());
                        }
                }
                catch (Exception ex)
                {
                    HandleDriverException(ex);
                }

                #endregion Data Pointers

                #region Measurement

                try
                {
                    lock (DriverLock)
                    {
                        // Requests dataCount aggregated points from index 0. Results are delivered
                        // through CompletionCallbacks rather than returned here.
                        CheckDriverStatus(DriverApi.GetValuesAsync(Handle, 0, dataCount, aggregation,
                            timeBaseType, MinValueCode, CompletionCallbacks, IntPtr.Zero));
                        CheckDriverStatus(DriverApi.GetTriggerTimeOffset64(Handle, out var timeIndisposed,
                            out var timeUnit, MinValueCode));
                    }
                }
                catch (Exception ex)
                {
                    HandleDriverException(ex);
                }

                #endregion Measurement
            }

            #endregion Data Measure

            #region Format

            var horizontalResolution = 1.0 / timeBase.Rate * timeBase.Aggregation;
            // Offset stays at 0 on this path, unlike the pre-trigger shift in ReadPinnedSignals.
            double horizontalOffset = 0;
            if (timeBase.Aggregation == 1)
            {
                var signals = new SignalS[channels.Length];
                for (var i = 0; i < channelCount; i++)
                {
                    var chn = channels[i];
                    if (!chn.Enabled)
                        continue;
                    var divisor = chn.HardwareRange.Length / ActiveRange;
                    // A channel with no buffer still gets a zero-length signal, so every enabled
                    // channel has a non-null entry.
                    var ss = channelBuffers[i].First != null
                        ? new SignalS(channelBuffers[i].First, horizontalResolution, divisor)
                        : new SignalS(0, horizontalResolution, divisor);
                    ss.UnitX = StaticUnits.Time;
                    // Channels flagged as microphone data are labelled with pressure units instead
                    // of voltage.
                    ss.UnitY = chn.DataIsFromAMicrophoneReportingPascalValues
                        ? StaticUnits.Pressure
                        : StaticUnits.Voltage;
                    chn.Probe?.ConvertI(ss);
                    ss.OffsetX = horizontalOffset;
                    signals[i] = ss;
                }

                return signals;
            }

            var signalsRange = new SignalRS[channels.Length];
            for (var i = 0; i < channelCount; i++)
            {
                var ch8 = channels[i];
                if (!ch8.Enabled)
                    continue;
                {
                    // On this path the divisor comes from RangeTable using the channel's input
                    // range, not from HardwareRange.
                    var divisor = RangeTable.GetRange(ch8.GetInputRange()).Length / ActiveRange;
                    SignalRS ss;
                    var maxValues = channelBuffers[i].First;
                    var minValues = channelBuffers[i].Second;
                    // Second holds the minimums and First the maximums. Each point becomes a
                    // RangeS(min, max), and the number of points follows the length of the maximum
                    // array.
                    if (maxValues != null && minValues != null)
                    {
                        var ranges = new RangeS[maxValues.Length];
                        for (var j = 0; j < ranges.Length; j++)
                            ranges[j] = new RangeS(minValues[j], maxValues[j]);
                        ss = new SignalRS(ranges, horizontalResolution, divisor);
                    }
                    else
                    {
                        ss = new SignalRS(0, horizontalResolution, divisor);
                    }

                    ss.UnitX = StaticUnits.Time;
                    ss.UnitY = StaticUnits.Voltage;
                    ch8.Probe?.ConvertI(ss);
                    ss.OffsetX = horizontalOffset;
                    signalsRange[i] = ss;
                }
            }

            return signalsRange;

            #endregion Format
        }

        /// <summary>
        /// Moves the device out of Running only once dataReady is set. Otherwise the state is left
        /// as it is.
        /// </summary>
        private void ApplyPendingStop()
        {
            if (dataReady)
                State = DeviceStates.PingSucceeded;
        }

        #endregion Read

        #region Hardware Info

        /// <summary>
        /// Reads the variant info string. A MissingKey status yields an empty string in place of
        /// the driver's output.
        /// </summary>
        private string QueryDriverInfo()
        {
            lock (DriverLock)
            {
                var status = GetDriverInfo(Handle, out var driverInfo, InfoType.VariantInfo);
                CheckDriverStatus(status);
                return status == StandardDriverStatusCode.MissingKey ? string.Empty : driverInfo;
            }
        }

        /// <summary>
        /// Returns the part before the first ArrayOfOne[0] separator. A null or empty code is
        /// returned unchanged. For example, a code without a separator comes back whole.
        /// </summary>
        private string GetFirstInfoField()
        {
            var code = QueryDriverInfo();
            if (!StringTools.IsNullOrEmpty(code))
                return code.Split(ArrayOfOne[0], StringSplitOptions.None)[0];
            return code;
        }

        /// <summary>
        /// Returns 0 when the separator is absent. Otherwise it parses the second part with
        /// invariant culture, and int.Parse throws on non-numeric text.
        /// </summary>
        private int ParseInfoFieldInt()
        {
            var code = QueryDriverInfo();
            if (!code.Contains(ArrayOfOne[0]))
                return 0;
            return int.Parse(code.Split(ArrayOfOne[0], StringSplitOptions.None)[1], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits the batch-and-serial string on the same separator used by the info field parsers.
        /// </summary>
        private string[] GetInfoFields()
        {
            lock (DriverLock)
            {
                CheckDriverStatus(GetDriverInfo(Handle, out var code1, InfoType.BatchAndSerial));
                var split = code1.Split(ArrayOfOne[0], StringSplitOptions.None).ToList();
                // Pads the result to at least two entries, so callers can read indexes 0 and 1.
                // For example, a value with no separator becomes itself followed by an empty
                // string.
                while (split.Count < 2)
                    split.Add(string.Empty);
                return split.ToArray();
            }
        }

        /// <summary>
        /// Only Disconnected, PingSucceeded and Running raise an event. Any other state raises
        /// nothing.
        /// </summary>
        private void RaiseStateEvent(DeviceStates state)
        {
            switch (state)
            {
                case DeviceStates.Disconnected:
                    OnDisconnected(this, EventArgs.Empty);
                    break;
                case DeviceStates.PingSucceeded:
                    OnConnected(this, EventArgs.Empty);
                    break;
                case DeviceStates.Running:
                    OnStateRunning(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Has the EventHandler signature, so it can be subscribed directly to an event source.
        /// </summary>
        private void HandlePing(object sender, EventArgs e)
        {
            try
            {
                // Any exception from Ping is discarded here and does not reach whatever raised the
                // event.
                Ping();
            }
            catch (Exception)
            {
            }
        }

        #endregion Hardware Info
    }

    #endregion
}
