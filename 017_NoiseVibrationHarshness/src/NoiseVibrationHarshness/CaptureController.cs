/*
 * Runs a background loop that starts and stops capture on a scope device, reads each data packet,
 * splits triaxial accelerometer channels into three virtual channels, decimates channel data in
 * that configuration, and hands the result to a callback. Callers change state through Start and
 * Stop. These record a wanted state under captureLockObject and then block on stopEvent until the
 * loop thread has made one more pass. The loop thread holds the same lock for its whole life and
 * releases it only inside Monitor.Wait, so state changes and device calls happen between its waits
 * of up to 100 ms. Dispose ends the loop and joins the thread.
 */
namespace NoiseVibrationHarshness
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading;
    using Velbebex.Collections.Generic.SparseArrayTools;
    using QuavoRix;
    using QuavoRix.EventTypes;
    using MelnoZa.Common;
    using Velbebex.Common;
    using Velbebex.Devices;
    using Velbebex.Interfaces.DalDefinitions;
    using NoiseVibrationHarshness.Settings;
    using NoiseVibrationHarshness.Settings.HardwareConfiguration;
    using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor.TriaxialAccelerometer;
    using BrivaVik.Signals;
    
    public partial class CaptureController : IDisposable
    {
        #region DataSectionComplete Event Delegate

        /// <param name="signals">the collection of signals. The index is identical to the <see cref="ScopeChannelIndex"/> </param>
        public delegate void DataSectionComplete(SparseArray<Signal> signals);

        #endregion

        /// <summary>
        /// Runs CaptureAndTransform. It is started in the constructor and joined in Dispose.
        /// </summary>
        private readonly Thread captureAndTransformThread;
        private readonly object captureLockObject;
        /// <summary>
        /// Starts signaled. SetWantedState resets it and waits, and the loop's finally block sets
        /// it again after each pass, so a waiting caller resumes after one full iteration.
        /// </summary>
        private readonly ManualResetEvent stopEvent;
        private readonly List<ScopeChannelIndex> vibrationChannels = new List<ScopeChannelIndex>();
        /// <summary>
        /// Called with null on each pass while no device is set and on each pass in the steady
        /// Capturing state. Otherwise it receives the sparse array of transformed signals.
        /// </summary>
        private readonly DataSectionComplete dataReadyCallbackFunction;
        /// <summary>
        /// Indexed by scope channel index and padded on demand by UpdateTriaxialOverRangeState.
        /// </summary>
        private readonly List<TriaxialVoltageOverRangeState> triaxialOverRangeSensorStates = [];
        private readonly VibrationSettings vibrationSettings;

        static readonly TimeSpan lookForNewSignalsIntervalInput = TimeSpan.FromSeconds(1);

        private enum CaptureState
        {
            Idle,
            Capturing
        }

        /// <summary>
        /// Both states start as Capturing, the state in which the loop has called StopCapture. A
        /// Stop before any Start therefore returns at once from SetWantedState.
        /// </summary>
        private volatile CaptureState currentCaptureState = CaptureState.Capturing;
        private volatile CaptureState wantedCaptureState = CaptureState.Capturing;

        /// <summary>
        /// Cleared by Dispose. The loop checks it once per pass, after its wait of up to 100 ms.
        /// </summary>
        private bool threadPending = true;

        private bool disposed;

        /// <summary>
        /// One slot per physical scope channel. A non-null slot marks that channel as carrying a
        /// triaxial accelerometer. The array is rebuilt on each start and set to null on stop or on
        /// a converter error.
        /// </summary>
        private TriaxialDemultiplexer[]? triaxialDemultiplexers;
        /// <summary>
        /// Allocated together with the demultiplexers when a triaxial box is found. It is never set
        /// to null by ClearTriaxialDemultiplexers, so its decimators survive a stop.
        /// </summary>
        private Decimator<short>[]? microphoneDcOffsetDetectors;

        public event EventHandler? DeviceConnected;

        public event EventHandler? DeviceDisconnected;

        public event EventHandler<SimpleValueChangedEventArgs<ImmutableArray<TriaxialVoltageOverRangeState>>>? TriaxialOverRangeStateUpdated;

        public IConverter? ScopeDevice
        {
            get { return field; }
            // The setter raises DeviceDisconnected for null and DeviceConnected for any other
            // value. It does so on every assignment, even when the same device is assigned again.
            set
            {
                field = value;
                if (ScopeDevice is null)
                {
                    this.OnDeviceDisconnected(EventArgs.Empty);
                }
                else
                {
                    this.OnDeviceConnected(EventArgs.Empty);
                }
            }
        }

        public CaptureController(DataSectionComplete newDataReadyCallbackFunction, VibrationSettings vibrationSettings)
        {
            this.captureLockObject = new object();
            // The event starts signaled, so a wait that happens before the loop's first pass does
            // not block forever.
            this.stopEvent = new ManualResetEvent(true);
            this.dataReadyCallbackFunction = newDataReadyCallbackFunction;
            this.vibrationSettings = vibrationSettings;
            // The thread is a background thread, so it does not keep the process alive. It starts
            // at once and immediately competes for captureLockObject.
            this.captureAndTransformThread = new Thread(CaptureAndTransform) { IsBackground = true, Name = "NVHDefinedFunctionGenerator:CaptureLoop" };
            this.captureAndTransformThread.Start();
        }

        ~CaptureController()
        {
            // Dispose(false) also clears threadPending and joins the loop thread before the object
            // is finalized.
            this.Dispose(false);
        }

        /// <summary>
        /// Checks whether at least one channel has a triaxial accelerometer attached.
        /// The condition that is being checked for is
        /// <code>
        /// this.triaxialDemultiplexers is not null && this.triaxialDemultiplexers.Any(triaxialDemultiplexer => triaxialDemultiplexer is not null);
        /// </code>
        /// </summary>
        private bool IsAtLeastOneChannelInTriaxialConfiguration()
        {
            return this.triaxialDemultiplexers is not null && this.triaxialDemultiplexers.Any(triaxialDemultiplexer => triaxialDemultiplexer is not null);
        }

        public void UpdateVibrationChannels(IEnumerable<ScopeChannelIndex> channelIndexes)
        {
            // Stop returns only after the loop has made a pass in the Capturing state, where it no
            // longer reads vibrationChannels. The list is therefore replaced while
            // TransformAndRaiseDataReady is not running on it.
            this.Stop();
            this.vibrationChannels.Clear();
            this.vibrationChannels.AddRange(channelIndexes);
        }

        public void Stop()
        {
            Tracer.WriteInfo($"Stop called. CaptureController will stop within one data packet from the oscilloscope.", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 86);
            // Requests the Capturing state. The loop handles that state by calling StopCapture on
            // the device.
            this.SetWantedState(CaptureState.Capturing);
        }

        public void Start()
        {
            Tracer.WriteInfo($"Start called. CaptureController will start within one data packet from the oscilloscope.", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 91);
            // Requests the Idle state. The loop handles that state by configuring bandwidth,
            // calling StartCapture and then delivering data on every pass.
            this.SetWantedState(CaptureState.Idle);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDeviceConnected(EventArgs e)
        {
            if(this.DeviceConnected is null)
            {
                return;
            }

            this.DeviceConnected(this, e);
        }

        protected virtual void OnDeviceDisconnected(EventArgs e)
        {
            if (this.DeviceDisconnected is null)
            {
                return;
            }

            this.DeviceDisconnected(this, e);
        }

        protected virtual void OnTriaxialOverRangeStateUpdated(ImmutableArray<TriaxialVoltageOverRangeState> overRangeStatuses)
        {
            if(this.TriaxialOverRangeStateUpdated is null)
            {
                return;
            }

            this.TriaxialOverRangeStateUpdated(this, new SimpleValueChangedEventArgs<ImmutableArray<TriaxialVoltageOverRangeState>>(overRangeStatuses));
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls, including the finalizer after an explicit Dispose, do
            // nothing.
            if (this.disposed)
            {
                return;
            }

            this.threadPending = false;
            // Blocks until the loop notices threadPending. That takes up to one 100 ms wait plus
            // any device call that is in progress.
            this.captureAndTransformThread.Join();

            if (disposing)
            {
                this.stopEvent.Dispose();
            }

            this.disposed = true;
        }

        private void SetWantedState(CaptureState state)
        {
            string s = "";
            Tracer.WriteInfo($"{s}before MTI critical section: state={state}", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 358);
            lock (this.captureLockObject)
            {
                Tracer.WriteInfo($"{s}MTI: currentState==state={state == this.currentCaptureState}", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 364);
                // Compares against the current state, not the wanted one. A request for the state
                // the loop is already in returns without waiting.
                if (state == this.currentCaptureState)
                {
                    return;
                }
                Tracer.WriteInfo("in MTI critical section: before stopEvent.Reset", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 369);
                // The reset happens inside the lock, before the wanted state changes. The loop can
                // only run its next pass after the lock is released, so the Set that follows
                // always comes after this Reset.
                this.stopEvent.Reset();
                this.wantedCaptureState = state;
            }
            Tracer.WriteInfo($"{s}after set wantedCaptureState to {state}", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 376);
            // Waits for the finally block of the loop's next pass. When no device is set, the loop
            // sets the event without changing state, so the wait still returns.
            this.stopEvent.WaitOne();
            Tracer.WriteInfo("Set state finished.", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 383);
        }

        private void CaptureAndTransform()
        {
            Tracer.WriteInfo("Enter CaptureAndTransform loop", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 389);
            // The lock is held for the life of the thread. Monitor.Wait below releases it for up
            // to 100 ms on each pass, and that window is when SetWantedState can get in.
            lock (this.captureLockObject)
            {
                while (this.threadPending)
                {
                    Monitor.Wait(this.captureLockObject, 100);
                    // With no device, every pass reports null data and releases any caller that is
                    // waiting. States and demultiplexers stay untouched.
                    if(this.ScopeDevice is null)
                    {
                        this.dataReadyCallbackFunction?.Invoke(null);
                        this.stopEvent.Set();
                        continue;
                    }
                    try
                    {
                        // This is the transition to Capturing. The device is stopped and the
                        // triaxial layout is dropped, so the next start rebuilds it from the
                        // current settings.
                        if (this.wantedCaptureState == CaptureState.Capturing && this.currentCaptureState == CaptureState.Idle)
                        {
                            this.ScopeDevice.StopCapture();
                            currentCaptureState = CaptureState.Capturing;
                            Tracer.WriteInfo($"CaptureController state: {this.currentCaptureState}");
                            this.ClearTriaxialDemultiplexers();
                        }
                        else if (this.wantedCaptureState == CaptureState.Idle && this.currentCaptureState == CaptureState.Capturing)
                        {
                            // Ensure that the band width limit is enabled.
                            // The band width limit is being reset every time the velbebex device reconnects.
                            this.SetBandwidthLimitForChannelsWithMemsMicrophone();

                            // StartCapture runs after the bandwidth limits are set, so the first
                            // packet already uses them.
                            this.ScopeDevice.StartCapture();
                            currentCaptureState = CaptureState.Idle;
                            Tracer.WriteInfo($"CaptureController state: {this.currentCaptureState}");
                            // Walks the NVH boxes in order, starting from channel tag 1. A box in
                            // PsvSteroMode uses three tags and any other box uses one. For
                            // example, the boxes [normal, PsvStereo, triaxial] get tags 1, 2 and
                            // 5.
                            ChannelTag tag = ChannelTag.FromInt32(1);
                            MelnoZa.Common.ScopeChannelIndex index = MelnoZa.Common.ScopeChannelIndex.None;
                            for (int i = 0; i < this.vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count; i++)
                            {
                                NvhBoxConfiguration box = this.vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[i];
                                if(box.Sensor.SensorType() == SensorNumbers.TriAxialAccelerometer)
                                {
                                    int channelCount = this.ScopeDevice.ChannelCount();
                                    // The arrays are created only when a triaxial box exists,
                                    // sized to the device's channel count, and then brought to
                                    // that count with ExpandToNewLength.
                                    this.triaxialDemultiplexers ??= new TriaxialDemultiplexer[channelCount];
                                    this.microphoneDcOffsetDetectors ??= new Decimator<short>[channelCount];
                                    this.triaxialDemultiplexers = this.triaxialDemultiplexers.ExpandToNewLength(channelCount);
                                    this.microphoneDcOffsetDetectors = this.microphoneDcOffsetDetectors.ExpandToNewLength(channelCount);

                                    index = this.vibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(tag);
                                    // Each demultiplexer is built from the box's voltage range and
                                    // stored at the physical channel index mapped from the box's
                                    // tag.
                                    this.triaxialDemultiplexers[(int)index] = new TriaxialDemultiplexer(box.VoltageRange.Range);
                                    Tracer.WriteInfo($"Registered triaxial demultiplexer at index {index} ({ChannelIndexesNamesAndNumbers.GetChannelName(index)})");
                                }

                                if (box.NvhBoxMode == NvhBoxMode.PsvSteroMode)
                                {
                                    tag = ChannelTag.FromNumber(tag.Number + 3);
                                }
                                else
                                {
                                    tag = ChannelTag.FromNumber(tag.Number + 1);
                                }
                                
                            }
                        }
                        else if (this.currentCaptureState == CaptureState.Idle)
                        {
                            this.TransformAndRaiseDataReady();
                        }
                        else
                        {
                            // The steady Capturing state. The callback gets null, and the device
                            // is pinged instead of being read.
                            this.dataReadyCallbackFunction?.Invoke(null);
                            this.ScopeDevice?.Ping();
                        }
                    }
                    catch (ConverterException ex)
                    {
                        Tracer.WriteInfo("ConverterException: " + ex.Message, caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 461);
                        // On a converter error, capture is stopped and both states are forced to
                        // Capturing. Callers must call Start again before data resumes.
                        if (this.ScopeDevice is not null)
                        {
                            ScopeDevice.StopCapture();
                            this.currentCaptureState = CaptureState.Capturing;
                        }
                        lock (this.captureLockObject)
                        {
                            // Setting wantedCaptureState too keeps the next pass from switching
                            // straight back to Idle.
                            this.currentCaptureState = this.wantedCaptureState = CaptureState.Capturing;
                        }
                        Tracer.WriteInfo("This will thrown a converter exception, so that CaptureController will try to reinitialize the devices", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 466);
                        this.ClearTriaxialDemultiplexers();
                    }
                    finally
                    {
                        this.stopEvent.Set();
                    }
                }
                // Runs once the loop ends, while the lock is still held, so the device is stopped
                // before the thread exits.
                this.ScopeDevice?.StopCapture();
            }
            Tracer.WriteInfo("Leave CaptureAndTransform loop", caller_name: nameof(CaptureController), callerfilepath: "CaptureController.cs", callerlinenumber: 484);
        }

        private void ClearTriaxialDemultiplexers()
        {
            this.triaxialDemultiplexers = null;
        }

        private void SetBandwidthLimitForChannelsWithMemsMicrophone()
        {
            // Bandwidth settings apply only when the device is a PS4000A. Other converters keep
            // their own settings.
            if (this.ScopeDevice is not PS4000A scopeDevice)
            {
                return;
            }

            var probeStatuses = this.ScopeDevice.GetChannelProbeStatuses();
            var channels = scopeDevice.Channel;

            if (probeStatuses is not null)
            {
                // Only indexes that exist in both the channel list and the probe status array are
                // visited, so neither lookup runs past its end.
                int count = Math.Min(channels.Count, probeStatuses.Length);
                for (int i = 0; i < count; ++i)
                {
                    var channel = channels[i];

                    if (!channel.Enabled)
                    {
                        continue;
                    }

                    if (channel is not PS4000A.PS4000AChannel velbebexChannel)
                    {
                        continue;
                    }

                    var probeStatus = probeStatuses[i];

                    // Note: The bandwidth limit of the MEMS microphone must be disabled, otherwise the signal will be essentially zero.

                    if (probeStatus is not null && probeStatus.IsConnected && probeStatus.ProbeName is VelbebexConnectProbe.VelbebexMems)
                    {
                        // A connected MEMS probe gets full bandwidth. Every other enabled channel,
                        // including one with no probe status, is limited to 20 kHz.
                        velbebexChannel.BandWidthLimit = PS4000A.BandwidthLimiter.BandwidthFull;
                    }
                    else
                    {
                        velbebexChannel.BandWidthLimit = PS4000A.BandwidthLimiter.Bandwidth20KHz;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="SparseArray{SignalS}"/> that includes the latest <see cref="SignalS"/> of all channels.
        /// </summary>
        private SparseArray<SignalS> GetTransientSignalSparseArray()
        {
            var data = this.ScopeDevice?.GetData();
            // A null result from the device is treated as an empty packet. The caller then returns
            // without raising the callback.
            data ??= Array.Empty<Signal>();

            // Add appends in order, so each signal keeps its position from GetData as its scope
            // channel index. A null entry becomes an empty SignalS so that later positions do not
            // shift.
            var result = new SparseArray<SignalS>() { ExpandOnWrite = true };
            // Copy each signal to the result list
            foreach (var signal in data)
            {
                SignalS transientSignal = signal is null ? new SignalS() : (SignalS)signal;
                result.Add(transientSignal);
            }

            return result;
        }

        private void TransformAndRaiseDataReady()
        {
            var allSignals = this.GetTransientSignalSparseArray();
            if (allSignals.Count == 0)
            {
                return;
            }

            // Data is delivered only if at least one configured vibration channel has a non-empty
            // signal. With an empty vibrationChannels list, nothing is ever delivered.
            if (!vibrationChannels.Any(index => allSignals[(int)index] is not null && allSignals[(int)index].Length > 0))
            {
                return;
            }

            if (this.IsAtLeastOneChannelInTriaxialConfiguration())
            {
                allSignals = this.ConvertTriaxialSignals(allSignals);
            }

            SparseArray<Signal> signalsForMeasurements = allSignals.SparseSelect<Signal>(x => x, null);

            // Raise event on physical device outputs
            this.dataReadyCallbackFunction?.Invoke(signalsForMeasurements);
        }

        /// <summary>
        /// The triaxial channels are split first. Each of their physical slots is emptied, after
        /// which all remaining signals with data are decimated. The result is merged with the
        /// virtual triaxial channels and passed through the sample rate normalizer.
        /// </summary>
        private SparseArray<SignalS> ConvertTriaxialSignals(SparseArray<SignalS> signals)
        {
            var triaxialSignals = this.DistributeVoltageOverRangeStatesToChannels(signals);
            this.ConvertMicrophoneChannels(signals);
            var converted = CaptureControllerSampleRateNormalizer.Normalize(signals.Merge([triaxialSignals]));
            return converted;
        }

        /// <summary>
        /// Records whether the demultiplexer of <paramref name="scopeChannelIndex"/> saw an over range voltage in the
        /// last second, and reports the states of all channels when one changed.
        /// </summary>
        private void UpdateTriaxialOverRangeState(TriaxialDemultiplexer triaxialDemultiplexer, ScopeChannelIndex scopeChannelIndex)
        {
            // The channel counts as OverRange if the demultiplexer reported an over range voltage
            // less than one second ago, judged in UTC.
            var state = triaxialDemultiplexer.LastOverRangeVoltageReportTime is { } reported && DateTime.UtcNow - reported < TimeSpan.FromSeconds(1)
                ? TriaxialVoltageOverRangeState.OverRange
                : TriaxialVoltageOverRangeState.NotOverRange;

            // Pads the list with NotOverRange up to the channel index. For index 2 and an empty
            // list, three entries are added.
            while (this.triaxialOverRangeSensorStates.Count <= (int)scopeChannelIndex)
            {
                this.triaxialOverRangeSensorStates.Add(TriaxialVoltageOverRangeState.NotOverRange);
            }

            // The event fires only on a change, and it carries an immutable snapshot of every
            // channel's state.
            if (this.triaxialOverRangeSensorStates[(int)scopeChannelIndex] != state)
            {
                this.triaxialOverRangeSensorStates[(int)scopeChannelIndex] = state;
                this.OnTriaxialOverRangeStateUpdated(this.triaxialOverRangeSensorStates.ToImmutableArray());
            }
        }

        private SparseArray<SignalS> DistributeVoltageOverRangeStatesToChannels(SparseArray<SignalS> signals)
        {
            var triaxialSignals = new SparseArray<SignalS>() { ExpandOnWrite = true };
            if(this.triaxialDemultiplexers is not null)
            {
                for (ScopeChannelIndex scopeChannelIndex = 0; (int)scopeChannelIndex < this.triaxialDemultiplexers.Length; ++scopeChannelIndex)
                {
                    var triaxialDemultiplexer = this.triaxialDemultiplexers[(int)scopeChannelIndex];
                    if (triaxialDemultiplexer is null)
                    {
                        continue;
                    }

                    var signal = signals[(int)scopeChannelIndex];
                    // The raw multiplexed signal is replaced by an empty SignalS, so it is not
                    // decimated or delivered as a normal channel.
                    signals[(int)scopeChannelIndex] = new SignalS();
                    IReadOnlyList<SignalS> demultiplexedSignals = signal is null ? Array.Empty<SignalS>() : triaxialDemultiplexer.DemultiplexSignal(signal);
                    this.UpdateTriaxialOverRangeState(triaxialDemultiplexer, scopeChannelIndex);
                    // Every triaxial physical channel must map to exactly three virtual channels,
                    // and the demultiplexer must return one signal per channel. Any other count
                    // throws.
                    var targetChannels = ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(scopeChannelIndex);
                    if (targetChannels.Length != 3)
                    {
                        string reason = $"There are {targetChannels.Length} output channels. A triaxial channel must have {3} output channels";
                        throw new InternalImplementationException(reason);
                    }
                    if (demultiplexedSignals is null || demultiplexedSignals.Count != targetChannels.Length)
                    {
                        throw new UnexpectedItemCountException("The XYZ demultiplexer did not correctly demultiplex the single output channel");
                    }
                    for (int i = 0; i < targetChannels.Length; ++i)
                    {
                        var targetChannel = targetChannels[i];
                        var acceleration = demultiplexedSignals[i];
                        // The i-th demultiplexed signal goes to the i-th virtual channel index, in
                        // the order given by ChannelIndexesNamesAndNumbers.
                        triaxialSignals[(int)targetChannel] = acceleration;
                    }
                }
            }
            return triaxialSignals;
        }

        private void ConvertMicrophoneChannels(SparseArray<SignalS> signals)
        {
            // The decimation stride is 40 if any box has a microphone sensor, and 14 otherwise.
            var canSkipWarmup = this.vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Any(n => n.Sensor.IsMicrophone) ? 40 : 14;
            // If any existing decimator was built with a different stride, the array is cleared.
            // The ??= below then creates fresh decimators with the current stride.
            bool needsClear = this.microphoneDcOffsetDetectors?.Any(decimator => decimator is not null && decimator.GetStride() != canSkipWarmup) == true;
            if (needsClear)
            {
                this.microphoneDcOffsetDetectors?.Clear();
            }

            // The indexed values are copied into an array first, so writing signals[index] does
            // not happen while the sparse array is being enumerated.
            List<ArrayIndexAndValue<SignalS>> signalsList = [];
            foreach (var item in signals.SparseValuesWithIndexes)
            {
                signalsList.Add(item);
            }
            var signalsCollections = signalsList.ToArray();
            for (int i = 0; i < signalsCollections.Length; i += 1)
            {
                var item = signalsCollections[i];
                var index = item.Index;
                var signal = item.Value;
                // Empty signals, such as the emptied triaxial slots, are skipped and keep no
                // decimator.
                if (signal.Length <= 0)
                {
                    continue;
                }
                if (this.microphoneDcOffsetDetectors is not null)
                {
                    this.microphoneDcOffsetDetectors[index] ??= new Decimator<short>(canSkipWarmup);
                    var processedMicrophoneValues = this.microphoneDcOffsetDetectors[index].Decimate(signal.Data).ToArray();
                    var processedMicrophoneSignal = (SignalS)signal.CloneEmpty(processedMicrophoneValues.Length);
                    // The sample spacing is multiplied by the stride to match the decimated data.
                    // For example, with a stride of 40, a spacing of 1 becomes 40.
                    processedMicrophoneSignal.ScaleX *= canSkipWarmup;
                    processedMicrophoneSignal.Data = processedMicrophoneValues;
                    processedMicrophoneSignal.Invalidate();
                    // The decimated signal replaces the original at the same channel index in the
                    // caller's sparse array.
                    signals[index] = processedMicrophoneSignal;
                }
            }
        }
    }
}
