/*
 * Defines the nested helpers a PS4000A scope uses to open its unit and to set triggers.
 * AsyncOpenResult starts an asynchronous open and then polls the driver under DriverLock until the
 * unit reports completion or an error. A static flag and monitor let only one such open exist at a
 * time across all devices. The static trigger methods turn TriggerConditionBlock arrays into
 * driver condition sets, then send them one set per driver call, clearing old triggers on the
 * first call.
 */
namespace Velbebex.Devices
{
    using System.Runtime.InteropServices;
    using System.Threading;
    using Velbebex.Common;
    using Velbebex.Common.Dal;
    using Velbebex.Common.Dal.DeviceProbes;
    using Velbebex.Common.DalDefinitions;
    using Velbebex.Devices.Drivers;
    using static Velbebex.Common.DalDefinitions.Definitions;
    using TriggerThresholdMode = Velbebex.Common.Dal.Settings.TriggerThresholdMode;

    public sealed partial class PS4000A :
    BaseDevice,
    IDeviceDriver,
    IProbeInteractionDevice
    {
        #region Nested types

        #region Async open

        public class AsyncOpenResult : Velbebex.Devices.AsyncOpenResult<PS4000A>
        {
            #region private static members

            /// <summary>
            /// Shared by every AsyncOpenResult instance, so the monitor and the isUnitOpen flag it
            /// guards serialize opens across all PS4000A devices.
            /// </summary>
            private static readonly object openSignal = new object();

            private static bool isUnitOpen;

            #endregion


            #region private members

            private bool isDisposed;

            #endregion


            #region private constructors

            /// <summary>
            /// 	Initializes a new instance of the <see cref="AsyncOpenResult"/> class.
            /// </summary>
            internal AsyncOpenResult(PS4000A device)
            : base(device)
            {
                // Blocks the constructing thread until any earlier open result has been disposed.
                // Dispose then clears the flag and pulses this monitor, which wakes one waiter.
                lock (openSignal)
                {
                    while (isUnitOpen) Monitor.Wait(openSignal);
                    isUnitOpen = true;
                }
            }

            #endregion


            #region Custom handlers overrides

            /// <summary>
            /// Only starts the open. The handle written here is discarded, because the usable
            /// handle is returned later by OpenUnitProgress.
            /// </summary>
            protected override OpenResult OpenUnitAsync()
            {
                lock (DriverLock)
                {
                    short handle;
                    if (DriverApi.OpenUnitAsync(out handle, null) == StandardDriverStatusCode.NoErrors)
                    {
                        return OpenResult.Started;
                    }
                    else
                    {
                        return OpenResult.Error;
                    }
                }
            }

            /// <summary>
            /// Polled repeatedly. It returns InProgress when the driver reports no error but has
            /// not finished, and Complete only once the driver says it is done and the returned
            /// handle is neither closed nor invalid.
            /// </summary>
            protected override ProgressResult GetOpenUnitProgress(out short progress)
            { // handle progress and completion
                lock (DriverLock)
                {
                    // The handle is copied to the device on every poll, even before completion, so
                    // Device.Handle is what the open and validity checks below inspect.
                    var statusResult = DriverApi.OpenUnitProgress(out var driverHandle, out progress, out var completed);

                    // got the handle back
                    Device.Handle = driverHandle;

                    if (progress < 0)
                    {
                        Tracer.WriteInfo($"Progress {progress}");
                    }

                    if (statusResult == StandardDriverStatusCode.NoErrors)
                    {
                        if (completed == BOOL.TRUE) // finished opening and got handle back 
                        {
                            if (!Device.Handle.IsClosed && !Device.Handle.IsInvalid)
                                return ProgressResult.Complete;
                            
                            return ProgressResult.Error;
                        }
                    }
                    else if (statusResult == StandardDriverStatusCode.PowerSupplyNotConnected)
                    {
                        // When the driver reports PowerSupplyNotConnected, it is told to switch
                        // power source, and the poll then goes through the same completion check
                        // as the no-error branch.
                        DriverApi.ChangePowerSource(Device.Handle, StandardDriverStatusCode.PowerSupplyNotConnected);
                        if (completed == BOOL.TRUE) // finished opening and got handle back 
                        {
                            if (!Device.Handle.IsClosed && !Device.Handle.IsInvalid)
                                return ProgressResult.Complete;
                            
                            return ProgressResult.Error;
                        }
                    }
                    else
                    {
                        Tracer.WriteWarning($"Error returned from OpenUnitProgress, StatusCode: {statusResult}, Handle: {Device.Handle}");
                        return ProgressResult.Error;
                    }
                }
                return ProgressResult.InProgress;
            }

            #endregion


            #region IDisposable members

            /// <summary>
            /// The open slot is released only on an explicit Dispose (disposing true). The
            /// isDisposed guard keeps a second Dispose from pulsing the monitor again.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!this.isDisposed)
                {
                    if (disposing)
                    {
                        lock (openSignal)
                        {
                            isUnitOpen = false;
                            Monitor.Pulse(openSignal);
                        }
                    }
                    this.isDisposed = true;
                }
                base.Dispose(disposing);
            }

            #endregion
        }

        #endregion


        #region TriggerChannelProperties

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declared order with no padding, so
        /// the struct's memory image follows exactly the field list below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TriggerChannelProperties
        {
            public short LowerThreshold2;

            public ushort LowerHysteresis;

            public short UpperThreshold2;

            public ushort UpperHysteresis;

            public Definitions.Channel SourceChannel;

            public TriggerThresholdMode ThresholdMode;


            public TriggerChannelProperties(Definitions.Channel channel
                                 , TriggerThresholdMode thresholdMode
                                 , short upperThreshold
                                 , short lowerThreshold
                                 , ushort hysteresis)
            {
                this.LowerThreshold2 = upperThreshold;
                this.LowerHysteresis = hysteresis;
                this.ThresholdMode = thresholdMode;
                this.SourceChannel = channel;
                this.UpperThreshold2 = lowerThreshold;
                this.UpperHysteresis = hysteresis;
            }


            public override readonly string ToString()
            {
                return $@"
<ChannelSetting: 
    LowerThreshold2={this.LowerThreshold2}
    LowerHysteresis={this.LowerHysteresis}
    UpperThreshold2={this.UpperThreshold2}
    UpperHysteresis={this.UpperHysteresis}
    SourceChannel={this.SourceChannel}
    ThresholdMode={this.ThresholdMode}
>";
            }
        }

        #endregion


        #region struct ChannelBuffer

        /// <summary>
        /// Helper structure to track down all the buffers in one place
        /// </summary>
        internal struct ChannelBuffer<T>
        {
            /// <summary>
            /// The ChannelBuffer fields are a plain pair. The single-argument constructor stores
            /// the same value in both.
            /// </summary>
            public T First;


            public T Second;


            public ChannelBuffer(T first, T second)
            {
                this.First = first;
                this.Second = second;
            }


            /// <summary>
            /// Constructor that initiates all buffer lists to the same buffer
            /// </summary>
            /// <param name="buffer"></param>
            public ChannelBuffer(T buffer)
            : this(buffer, buffer)
            { }
        }

        #endregion

        #endregion

        #region private static methods

        /// <summary>
        /// Sends each translated condition set in its own driver call. Only the first call carries
        /// ClearTrigger, so earlier triggers are wiped once and later sets are added to it. For
        /// example, three blocks produce the calls ClearTrigger|AddTrigger, AddTrigger, AddTrigger.
        /// </summary>
        private static StandardDriverStatusCode SetTriggerConditions(DriverHandle driverHandle, TriggerConditionBlock[] channels)
        {
            StandardDriverStatusCode driverStatusCode;
            TriggerConditionSet[] driverChannel = TranslateConditions(channels);

            short nChannels = (short)(driverChannel?.Length ?? 0);
            short index = 0;

            // conditionInfo 
            ConditionKind conditionInfo = (driverChannel == null) ? ConditionKind.ClearTrigger : ConditionKind.ClearTrigger | ConditionKind.AddTrigger;

            do
            {
                TriggerConditionBlock.TriggerCondition[] conditions = driverChannel?[index].Conditions;
                short nConditions = (short)((conditions == null) ? 0 : conditions.Length);

                driverStatusCode = DriverApi.SetTriggerChannelConditions(driverHandle, conditions, nConditions, conditionInfo);
                // Every call after the first switches to AddTrigger alone, so later sets build on
                // the first instead of replacing it.
                conditionInfo = ConditionKind.AddTrigger;
                index++;

            } while ((index < nChannels) && (driverStatusCode == StandardDriverStatusCode.NoErrors));
            return driverStatusCode;
        }


        /// <summary>
        /// Builds one block holding a single "true" condition for the chosen source. A channel not
        /// listed in the switch adds no condition, so an empty block is sent.
        /// </summary>
        private static StandardDriverStatusCode SetChannelTrigger(DriverHandle driverHandle, Definitions.Channel triggerCondition)
        {
            var condition = new TriggerConditionBlock();
            switch (triggerCondition)
            {
                case Definitions.Channel.A:
                    condition.Add(TriggerSource.ChannelA, TriggerState.TriggerConditionTrue);
                    break;
                case Definitions.Channel.B:
                    condition.Add(TriggerSource.ChannelB, TriggerState.TriggerConditionTrue);
                    break;
                case Definitions.Channel.C:
                    condition.Add(TriggerSource.ChannelC, TriggerState.TriggerConditionTrue);
                    break;
                case Definitions.Channel.D:
                    condition.Add(TriggerSource.ChannelD, TriggerState.TriggerConditionTrue);
                    break;
                case Definitions.Channel.Ext:
                    condition.Add(TriggerSource.TriggerExternal, TriggerState.TriggerConditionTrue);
                    break;
                case Definitions.Channel.Aux:
                    condition.Add(TriggerSource.TriggerAux, TriggerState.TriggerConditionTrue);
                    break;
                default:
                    break;
            }

            // Wraps the single block in a one-element array, so SetTriggerConditions makes one
            // driver call with ClearTrigger|AddTrigger.
            return SetTriggerConditions(driverHandle, [condition]);
        }


        /// <summary>
        /// Translates the trigger condition blocks into the driver's condition sets.
        /// </summary>
        /// <param name="channels">trigger condition blocks</param>
        /// <returns>native C struct equivalent for calling unmanaged code</returns>
        private static TriggerConditionSet[] TranslateConditions(TriggerConditionBlock[] channels)
        {
            // Stays null when channels is null. SetTriggerConditions reads that null as a request
            // to clear the triggers.
            var result = default(TriggerConditionSet[]);
            short totalChannels = (short)(channels?.Length ?? 0);

            if (channels is { })
            {
                result = new TriggerConditionSet[totalChannels];
                for (var i = 0; i < totalChannels; i++)
                {
                    // Condition arrays are taken from each block. ConditionCount is set from the
                    // length of those arrays, and it bounds the source translation loop below.
                    result[i].Conditions = channels[i].TriggerConditions;
                    result[i].ConditionCount = (short)result[i].Conditions.Length;
                    for (var j = 0; j < result[i].ConditionCount; j++)
                    {
                        // Rewrites each condition's Source in place within the array read from the
                        // block, mapping it to the PS4000A driver's channel numbering before the
                        // native call.
                        result[i].Conditions[j].Source = Definitions.TranslateToPS4000AChannel(result[i].Conditions[j].Source);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
