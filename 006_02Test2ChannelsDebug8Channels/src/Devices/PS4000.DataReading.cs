/*
 * Runs captures on the device and turns driver sample buffers into signals. StartStreamingCapture
 * registers per-channel buffers with the driver and starts streaming. ReadBlockData pins managed
 * arrays and reads values synchronously. ReadBufferedSignals either asks for the latest streaming
 * values or registers buffers and requests values asynchronously, then builds signals from
 * shortBuffers. OnBlockReady sets dataReady, and UpdateState turns that flag into the ready state.
 * Every driver call is made under DriverLock, and Initialize must run first because it creates the
 * channels, time base and buffer arrays that the other methods index.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Velbebex.Common;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Triggers;
using Velbebex.Devices.Drivers;
using Velbebex.Devices.Probes;
using BrivaVik.Signals;
using BrivaVik.Units;
using BrivaVik.Ranges;

namespace Velbebex.Devices
{
	public sealed partial class PS4000: BaseDevice,IDeviceSeriesSupportsIEPE
	{
		#region Private Methods

		/// <summary>
		/// Allocates buffers for every channel index, then starts streaming. Any failure, including
		/// a bad status or an unsupported interval prefix, ends in HandleDriverException, so State
		/// is left unchanged.
		/// </summary>
		private void StartStreamingCapture()
		{
		    uint sampleInterval = 0;
		    Definitions.ReportedTimeUnits timeUnits = Definitions.ReportedTimeUnits.FemtoSeconds;
		    StandardDriverStatusCode status = StandardDriverStatusCode.VELBEBEX_OK;
		    try
		    {
		        lock (DriverLock)
		        {
		            // Disabled channels are registered with a null buffer, not skipped. The new
		            // PinnedArray is kept in pinnedBuffers[i], which holds a reference to it after
		            // this method returns. With Aggregation 1 one buffer of Count shorts is
		            // registered; otherwise First and Second are registered as a pair.
		            for (int i = 0; i < channels.Length; i++)
		            {
		                if (channels[i].Enabled)
		                {
		                    if (timeBase.Aggregation == 1)
		                    {
		                        pinnedBuffers[i] = new ChannelBuffers<PinnedArray<short>>(new PinnedArray<short>((int)timeBase.Count));
		                        status = CheckStatus(SetChannelBuffer(Handle, (Definitions.Channel)i, pinnedBuffers[i].First.Target));
		                    }
		                    else
		                    {
		                        pinnedBuffers[i] = new ChannelBuffers<PinnedArray<short>>(new PinnedArray<short>((int)timeBase.Count), new PinnedArray<short>((int)timeBase.Count));
		                        status = CheckStatus(SetChannelBuffers(Handle, (Definitions.Channel)i, pinnedBuffers[i].First.Target, pinnedBuffers[i].Second.Target));
		                    }
		                }
		                else
		                {
		                    status = CheckStatus(SetChannelBuffer(Handle, (Definitions.Channel)i, null));
		                }
		                // The status is checked after each channel, so the first failing channel
		                // throws and the remaining channels get no buffer call.
		                if (status != StandardDriverStatusCode.VELBEBEX_OK)
		                {
		                    throw new ConverterDriverErrorException(status.ToString());
		                }
		            }
		        }

		        // The time per sample is derived from Rate. Its SI prefix decides the driver time
		        // unit, and the value is scaled into an unsigned integer count of that unit.
		        SIUnit interval = new SIUnit(IntegerLookup.aar(3) / timeBase.Rate);
		        sampleInterval = (uint)Math.Round(interval.Value * interval.Prefix.InvScale * IntegerLookup.aar(6));
		        // Each prefix maps to the next finer driver unit, for example Milli to
		        // MicroSeconds. Any prefix outside Kilo to Micro throws, with the rate in the
		        // message.
		        if (interval.Prefix == SIPrefix.Micro)
		        {
		            timeUnits = Definitions.ReportedTimeUnits.NanoSeconds;
		        }
		        else if (interval.Prefix == SIPrefix.Nano)
		        {
		            timeUnits = Definitions.ReportedTimeUnits.PicoSeconds;
		        }
		        else if (interval.Prefix == SIPrefix.Milli)
		        {
		            timeUnits = Definitions.ReportedTimeUnits.MicroSeconds;
		        }
		        else if (interval.Prefix == SIPrefix.NoPrefix)
		        {
		            timeUnits = Definitions.ReportedTimeUnits.MilliSeconds;
		        }
		        else if (interval.Prefix == SIPrefix.Kilo)
		        {
		            timeUnits = Definitions.ReportedTimeUnits.Seconds;
		        }
		        else
		        {
		            throw new ConverterException(StringLookup.aai(33570) + new Frequency(timeBase.Rate).ToString() + StringLookup.aai(33595));
		        }

		        // Streaming stops by itself for single captures, or whenever any trigger source
		        // other than NoTriggerTriggerSource is set.
		        bool autoStop = captureMode == CaptureMode.Single || !(TriggerSettings.Source is NoTriggerTriggerSource);
		        lock (DriverLock)
		        {
		            // In single mode the downsample ratio is Count and the overview size is at
		            // least 1. Otherwise the ratio is Aggregation and the size is
		            // Count/Aggregation, each floored by aao(108). For example, Count 10000 with
		            // Aggregation 10 gives ratio 10 and size max(aao(108), 1000).
		            status = CheckStatus(DriverApi.RunStreaming(Handle, ref sampleInterval, timeUnits,
		                (uint)timeBase.GetPreTriggerSamples(), (uint)timeBase.GetPostTriggerSamples(), (BOOL)autoStop,
		                (uint)(captureMode == CaptureMode.Single ? timeBase.Count : timeBase.Aggregation),
		                (uint)Math.Max(IntegerLookup.aao(108), captureMode == CaptureMode.Single ? 1 : timeBase.Count / timeBase.Aggregation)));
		        }
		        if (status != StandardDriverStatusCode.VELBEBEX_OK)
		        {
		            throw new ConverterDriverErrorException(status.ToString());
		        }

		        // Running is set only after RunStreaming reports OK.
		        State = DeviceStates.DeviceRunning;
		    }
		    catch (Exception ex)
		    {
		        HandleDriverException(ex);
		    }
		}

		/// <summary>
		/// bulk and pins have four slots and are indexed by channel number. Only enabled channels
		/// get an array and a pinned handle.
		/// </summary>
		private Signal[] ReadBlockData()
		{
		    int chCount = channels.Length;
		    uint downsampleRatio = (uint)timeBase.Aggregation;
		    short[][] bulk = new short[4][];
		    GCHandle[] pins = new GCHandle[4];
		    int i;
		    for (i = 0; i < chCount; i++)
		    {
		        if (!channels[i].Enabled)
		            continue;
		        // The array is pinned so its address stays fixed while the driver writes into it
		        // after SetDataBuffer returns.
		        bulk[i] = new short[timeBase.Count];
		        pins[i] = GCHandle.Alloc(bulk[i], GCHandleType.Pinned);
		        try
		        {
		            lock (DriverLock)
		            {
		                CheckStatus(DriverApi.SetDataBuffer(Handle, (Definitions.Channel)i, bulk[i], bulk[i].Length));
		            }
		        }
		        catch (Exception ex)
		        {
		            // If registration fails, handles already pinned for earlier enabled channels
		            // are released before the exception is handled.
		            for (int j = 0; j < i; j++)
		            {
		                if (channels[j].Enabled)
		                    pins[j].Free();
		            }
		            HandleDriverException(ex);
		        }
		    }

		    #region Calculation Time
		    // noOfValues is Count divided by the ratio, rounded up. For example, Count 1000 with
		    // Aggregation 3 gives 333 with remainder 1, so 334.
		    uint noOfValues = (uint)(timeBase.Count / (long)downsampleRatio);
		    if (timeBase.Count % timeBase.Aggregation > 0)
		    {
		        noOfValues++;
		    }
		    #endregion

		    #region Get Data
		    try
		    {
		        lock (DriverLock)
		        {
		            short overflow;
		            long triggerTime;
		            Definitions.ReportedTimeUnits triggerTimeUnits;
		            // A ratio above 1 selects aggregate mode. noOfValues is passed by ref, and its
		            // value after the call sets the length of each signal built below.
		            CheckStatus(DriverApi.GetValues(Handle, 0, ref noOfValues, downsampleRatio, downsampleRatio > 1 ? SignalKind.Aggregate : SignalKind.None, DriverParameter, out overflow));
		            CheckStatus(DriverApi.GetTriggerTimeOffset64(Handle, out triggerTime, out triggerTimeUnits, DriverParameter));
		        }
		    }
		    catch (Exception ex)
		    {
		        HandleDriverException(ex);
		    }
		    finally
		    {
		        // Every pinned handle still allocated is freed whether or not the read succeeded.
		        // IsAllocated skips handles already freed in the registration catch.
		        for (int j = 0; j < chCount; j++)
		        {
		            if (!channels[j].Enabled)
		                continue;
		            if (pins[j].IsAllocated)
		                pins[j].Free();
		        }
		    }
		    #endregion

		    #region set time
		    SignalS[] ret = new SignalS[channels.Length];
		    // The interval between returned values is the per-sample time multiplied by
		    // Aggregation.
		    double sampleInterval = IntegerLookup.aar(3) / timeBase.Rate * timeBase.Aggregation;
		    // The offset shifts the x axis so that pre-trigger samples lie before zero. For
		    // example, interval 1 with 100 pre-trigger samples gives an offset of -99.
		    double offset = -(sampleInterval * (timeBase.GetPreTriggerSamples() - 1));
		    for (int j = 0; j < chCount; j++)
		    {
		        if (!channels[j].Enabled)
		            continue;
		        // Volts per count is the hardware range length divided by aar(4).
		        double resolution = channels[j].HardwareRange.Length / IntegerLookup.aar(4);
		        var s = new SignalS((int)noOfValues, sampleInterval, resolution, bulk[j]);
		        s.UnitX = StaticUnits.Time;
		        s.UnitY = StaticUnits.Voltage;
		        IProbe probe = channels[j].Probe;
		        // When a probe is set, it converts the signal in place before the x offset is
		        // applied.
		        if (probe != null)
		            probe.ConvertI(s);

		        s.OffsetX = offset;
		        ret[j] = s;
		    }
		    #endregion
		    return ret;
		}

		/// <summary>
		/// Builds one signal per enabled channel from shortBuffers. Disabled channels leave null
		/// entries in the returned array.
		/// </summary>
		private Signal[] ReadBufferedSignals()
		{
		    StandardDriverStatusCode status = StandardDriverStatusCode.VELBEBEX_OK;
		    int i;
		    int chCount = channels.Length;

		    #region Calculation Time
		    uint downsampleRatio = (uint)timeBase.Aggregation;
		    uint noOfValues = (uint)(timeBase.Count / (long)downsampleRatio);
		    if (timeBase.Count % timeBase.Aggregation > 0)
		    {
		        noOfValues++;
		    }
		    #endregion

		    long triggerTime = 0;
		    Definitions.ReportedTimeUnits triggerTimeUnits = Definitions.ReportedTimeUnits.FemtoSeconds;
		    // Both halves of every channel's shortBuffers are cleared first. Any channel whose
		    // buffers are still null after the driver call gets an empty signal, not data from an
		    // earlier read.
		    for (i = 0; i < channels.Length; i++)
		    {
		        shortBuffers[i].First = null;
		        shortBuffers[i].Second = null;
		    }
		    // While streaming, only the latest values are requested through BlockCallbackHandle.
		    // Otherwise buffers are registered as in StartStreamingCapture and values are
		    // requested asynchronously.
		    if (State == DeviceStates.DeviceRunning)
		    {
		        try
		        {
		            lock (DriverLock)
		            {
		                status = CheckStatus(DriverApi.GetStreamingLatestValues(Handle, BlockCallbackHandle, new IntPtr(0)));
		            }
		        }
		        catch (Exception ex)
		        {
		            HandleDriverException(ex);
		        }
		    }
		    else
		    {
		        #region Get Data
		        try
		        {
		            lock (DriverLock)
		            {
		                for (i = 0; i < channels.Length; i++)
		                {
		                    if (channels[i].Enabled)
		                    {
		                        if (timeBase.Aggregation == 1)
		                        {
		                            pinnedBuffers[i] = new ChannelBuffers<PinnedArray<short>>(new PinnedArray<short>((int)timeBase.Count));
		                            status = CheckStatus(SetChannelBuffer(Handle, (Definitions.Channel)i, pinnedBuffers[i].First.Target));
		                        }
		                        else
		                        {
		                            pinnedBuffers[i] = new ChannelBuffers<PinnedArray<short>>(new PinnedArray<short>((int)timeBase.Count), new PinnedArray<short>((int)timeBase.Count));
		                            status = CheckStatus(SetChannelBuffers(Handle, (Definitions.Channel)i, pinnedBuffers[i].First.Target, pinnedBuffers[i].Second.Target));
		                        }
		                    }
		                    else
		                    {
		                        status = CheckStatus(SetChannelBuffer(Handle, (Definitions.Channel)i, null));
		                    }
		                    // As when streaming starts, the first channel with a bad status throws
		                    // and ends registration for the remaining channels.
		                    if (status != StandardDriverStatusCode.VELBEBEX_OK)
		                    {
		                        throw new ConverterDriverErrorException(status.ToString());
		                    }
		                }
		            }
		        }
		        catch (Exception ex)
		        {
		            HandleDriverException(ex);
		        }

		        try
		        {
		            lock (DriverLock)
		            {
		                // The value count is the rounded-up noOfValues, and a ratio above 1 again
		                // selects aggregate mode.
		                CheckStatus(DriverApi.GetValuesAsync(Handle, 0, noOfValues, downsampleRatio, downsampleRatio > 1 ? SignalKind.Aggregate : SignalKind.None, DriverParameter, BlockCallbackHandle, IntPtr.Zero));
		                CheckStatus(DriverApi.GetTriggerTimeOffset64(Handle, out triggerTime, out triggerTimeUnits, DriverParameter));
		            }
		        }
		        catch (Exception ex)
		        {
		            HandleDriverException(ex);
		        }
		        #endregion
		    }

		    double sampleInterval = IntegerLookup.aar(3) / timeBase.Rate * timeBase.Aggregation;
		    // Unlike ReadBlockData, the x offset here is fixed and does not depend on pre-trigger
		    // samples.
		    double offset = IntegerLookup.aar(1);
		    Signal[] ret;

		    #region setting signal values
		    // Aggregation 1 yields plain SignalS values. Otherwise each point becomes a RangeS
		    // built from the Second and First buffers.
		    if (timeBase.Aggregation == 1)
		    {
		        ret = new SignalS[channels.Length];
		        for (i = 0; i < chCount; i++)
		        {
		            if (!channels[i].Enabled)
		                continue;
		            double resolution = channels[i].HardwareRange.Length / IntegerLookup.aar(4);
		            SignalS s;
		            // A null First buffer gives a signal of length 0 that keeps the same interval
		            // and resolution.
		            if (shortBuffers[i].First != null)
		                s = new SignalS(shortBuffers[i].First, sampleInterval, resolution);
		            else
		                s = new SignalS(0, sampleInterval, resolution);
		            s.UnitX = StaticUnits.Time;
		            s.UnitY = StaticUnits.Voltage;
		            var probe = channels[i].Probe;
		            if (probe != null)
		                probe.ConvertI(s);

		            s.OffsetX = offset;
		            ret[i] = s;
		        }
		    }
		    else // Ranged
		    {
		        ret = new SignalRS[channels.Length];
		        for (i = 0; i < chCount; i++)
		        {
		            if (!channels[i].Enabled)
		                continue;
		            // Here resolution comes from RangeTable looked up by the channel range, not
		            // from HardwareRange.
		            double resolution = RangeTable.GetRange(channels[i].GetChannelRange()).Length / IntegerLookup.aar(4);
		            SignalRS s;
		            // Both buffers must be present. The point count comes from First, and each
		            // RangeS takes Second[j] before First[j].
		            if (shortBuffers[i].First != null && shortBuffers[i].Second != null)
		            {
		                var r = new RangeS[shortBuffers[i].First.Length];
		                for (int j = 0; j < r.Length; j++)
		                {
		                    r[j] = new RangeS(shortBuffers[i].Second[j], shortBuffers[i].First[j]);
		                }
		                s = new SignalRS(r, sampleInterval, resolution);
		            }
		            else
		                s = new SignalRS(0, sampleInterval, resolution);
		            s.UnitX = StaticUnits.Time;
		            s.UnitY = StaticUnits.Voltage;
		            var probe = channels[i].Probe;
		            if (probe != null)
		                probe.ConvertI(s);

		            s.OffsetX = offset;
		            ret[i] = s;
		        }
		    }
		    #endregion
		    return ret;
		}

		/// <summary>
		/// Only moves the device to ready; dataReady is not cleared here.
		/// </summary>
		private void UpdateState()
		{
		    if (dataReady)
		    {
		        State = DeviceStates.DeviceReady;
		    }
		}

		/// <summary>
		/// Driver callback whose handle, status and parameter are ignored. The flag is set before
		/// the event is raised, so a handler that calls UpdateState sees it.
		/// </summary>
		private void OnBlockReady(DriverHandle handle, StandardDriverStatusCode status, IntPtr par)
		{
		    dataReady = true;
		    OnDataReady(this, EventArgs.Empty);
		}

		/// <summary>
		/// Checks bits 1, 2, 4 and 8 in that order and reports channel 1 to 4 for the first bit
		/// set, or 0 if none is set. For example, overflow 6 has bits 2 and 4 set, so only 2 is
		/// reported.
		/// </summary>
		private void CheckOverRange(Int16 overflow)
		{
		    if ((overflow & (Int16)1) == 1)
		    {
		        OnOverRange(1, EventArgs.Empty);
		        return;
		    }
		    if ((overflow & (Int16)2) == 2)
		    {
		        OnOverRange(2, EventArgs.Empty);
		        return;
		    }
		    if ((overflow & (Int16)4) == 4)
		    {
		        OnOverRange(3, EventArgs.Empty);
		        return;
		    }
		    if ((overflow & (Int16)8) == 8)
		    {
		        OnOverRange(4, EventArgs.Empty);
		        return;
		    }
		    OnOverRange(0, EventArgs.Empty);
		}

		#region PermanentMethods
		#region OnStateChanged
		/// <summary>
		/// Raises the event that matches the current State. Any state other than these three raises
		/// nothing.
		/// </summary>
		private void RaiseStateEvent(object sender, EventArgs e)
		{
		    switch (State)
		    {
		        case DeviceStates.DeviceDisconnected:
		            OnDisconnected(sender, e);
		            break;
		        case DeviceStates.DeviceReady:
		            OnConnected(sender, e);
		            break;
		        case DeviceStates.DeviceRunning:
		            OnStateRunning(sender, e);
		            break;
		    }
		}
		#endregion
		#region StillAlive
		/// <summary>
		/// Any exception from Ping is swallowed, so a timer tick never throws.
		/// </summary>
		private void OnPingTimer(object sender, EventArgs e)
		{
		    try
		    {
		        Ping();
		    }
		    catch (Exception)
		    {
		    }
		}
		#endregion
		/// <summary>
		/// Returns the driver's variant info string. A failing status surfaces through CheckStatus.
		/// </summary>
		private string ReadInfoString()
		{
		    string line;
		    CheckStatus(GetDriverInfo(Handle, out line, InfoType.VariantInfo));
		    return line;
		}
		/// <summary>
		/// Parses the first space-separated token of the variant string with the invariant culture.
		/// A non-numeric token throws.
		/// </summary>
		private int ReadFirstInfoInt()
		{
		    return int.Parse(ReadInfoString().Split(' ')[0], CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Returns the second token as an integer, or 0 when the string has no space.
		/// </summary>
		private int ReadSecondInfoInt()
		{
		    var drv = ReadInfoString();
		    if (drv.Contains(' '))
		    {

		        return int.Parse(drv.Split(' ')[1], CultureInfo.InvariantCulture);
		    }
		    return 0;
		}
		/// <summary>
		/// Splits the batch-and-serial info on spaces. Initialize reads the first two parts.
		/// </summary>
		private string[] ReadInfoParts()
		{
		    string line;
		    CheckStatus(GetDriverInfo(Handle, out line, InfoType.BatchAndSerial));
		    return line.Split(' ');
		}
		#endregion
		#endregion

		#region Initialization
		/// <summary>
		/// Reads identity info, derives the channel count, then creates the capabilities, trigger,
		/// time base, channels and buffer arrays. An identity read failure is passed to
		/// CloseWithError, yet setup still continues with whatever model and HardwareVersion hold.
		/// </summary>
		private void Initialize()
		{
		    try
		    {
		        model = ReadFirstInfoInt();
		        HardwareVersion = ReadSecondInfoInt();
		        string[] days = ReadInfoParts();
		        deviceInfo = new VelbebexDeviceInformation("GarraRio", model.ToString(CultureInfo.InvariantCulture),
		            HardwareVersion.ToString(StringLookup.aai(33724), CultureInfo.InvariantCulture), days[0], days[1], "DriverVersion: " + model);
		    }
		    catch (Exception)
		    {
		        CloseWithError(new ConverterException("Model Information corrupted, get device current information manually"));
		    }

		    #region System Boundary Information
		    long maxSize = IntegerLookup.aao(1071);
		    long maxTrigger = IntegerLookup.aao(1208);
		    int noOfChannels;
		    // One model and hardware version pair gets 4 channels. For any other model the second
		    // decimal digit is the count, so model 4224 gives 2, and a one-digit model makes the
		    // index throw.
		    if (model == IntegerLookup.aao(1209) && HardwareVersion == 2)
		    {
		        noOfChannels = 4;
		    }
		    else
		    {
		        char digit = model.ToString(CultureInfo.InvariantCulture)[1];
		        noOfChannels = int.Parse(digit.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		    }

		    DeviceCapabilities = new VelbebexDeviceCapabilities(maxSize, maxTrigger);
		    TriggerSettings = new DeviceTrigger(this);
		    timeBase = new PS4000TimeBase(this);
		    channels = new PS4000Channel[noOfChannels];
		    for (int i = 0; i < channels.Length; i++)
		    {
		        channels[i] = new PS4000Channel(this, i, $"PS4000Channel {(char)('A' + i)}");
		    }

		    // Both buffer arrays are sized to the channel count because the capture and read
		    // methods index them by channel number.
		    pinnedBuffers = new ChannelBuffers<PinnedArray<short>>[channels.Length];
		    #endregion

		    shortBuffers = new ChannelBuffers<short[]>[channels.Length];

		    // Ready is set only after every channel and buffer array exists.
		    State = DeviceStates.DeviceReady;
		}

		#endregion
	}
}
