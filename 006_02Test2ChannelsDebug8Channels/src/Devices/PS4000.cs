/*
 * Declares the PS4000 device's native bindings, its per-channel state, its asynchronous unit
 * opening and the packed structures used for trigger setup. DriverApi maps the ps4000 library's
 * exported functions onto static methods, and each one returns a StandardDriverStatusCode for the
 * caller to check. AsyncOpenResult polls OpenUnitProgress and stores the handle it gets on the
 * device, so the other DriverApi calls can use that handle afterwards. TriggerConditions and
 * ChannelTriggerSettings are laid out sequentially with no padding, so that arrays of them can be
 * passed to the trigger functions.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Drivers;
using Velbebex.Devices.Probes;
using Velbebex.Devices.Triggers;
using BrivaVik.Ranges;

namespace Velbebex.Devices
{
    /// <summary>
    ///     Represents a single GarraRio PS4000 series unit.
    /// </summary>
    /// <seealso cref="Velbebex.Devices.BaseDevice" />
    /// <seealso cref="Velbebex.Devices.IDeviceSeriesSupportsIEPE" />
    public sealed partial class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
    {
        #region DriverApi

        /// <summary>
        /// Holds only P/Invoke declarations, with no state. Every method takes or returns the
        /// native unit handle as a DriverHandle, and every result must be checked against
        /// StandardDriverStatusCode.Ok by the caller.
        /// </summary>
        private class DriverApi
        {
            /// <summary>
            /// Unlike ApplyFixEx below, this call takes no handle, so it is not tied to one opened
            /// unit.
            /// </summary>
            [DllImport("ps4000.dll", EntryPoint = "ps4000ApplyFix")]
            public static extern StandardDriverStatusCode ApplyFix2(int fix, short value);

            [DllImport("ps4000.dll", EntryPoint = "ps4000ApplyFixEx")]
            public static extern StandardDriverStatusCode ApplyFixEx(DriverHandle handle,
                uint fix,
                ushort value);

            [DllImport("ps4000.dll", EntryPoint = "ps4000HasCurrentSource")]
            public static extern StandardDriverStatusCode HasCurrentSource(DriverHandle handle,
                Definitions.Channel channel,
                out short hasSource);

            /// <summary>
            /// The text is marshalled as ANSI into the StringBuilder, so the builder's capacity
            /// should be at least the length passed. The required size comes back through
            /// requiredLength.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000GetUnitInfo", CharSet = CharSet.Ansi, BestFitMapping = false)]
            public static extern StandardDriverStatusCode GetUnitInfo(DriverHandle handle,
                StringBuilder text,
                short length,
                out short requiredLength,
                InfoType info);

            /// <summary>
            /// sampleCount is passed by reference, so the driver can overwrite the requested count
            /// with a different number after the call.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000GetValues")]
            public static extern StandardDriverStatusCode GetValues(DriverHandle handle,
                uint startIndex,
                ref uint sampleCount,
                uint downSampleRatio,
                SignalKind downSampleMode,
                ushort segmentIndex,
                out short overflow);

            [DllImport("ps4000", EntryPoint = "ps4000FlashLed")]
            public static extern StandardDriverStatusCode FlashLed(DriverHandle handle,
                short start);

            /// <summary>
            /// The native side holds on to the callback delegate after this call returns. The
            /// caller must keep a reference to it until the data-ready notification has arrived, or
            /// the garbage collector may collect it.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000GetValuesAsync")]
            public static extern StandardDriverStatusCode GetValuesAsync(DriverHandle handle,
                uint startIndex,
                uint sampleCount,
                uint downSampleRatio,
                SignalKind downSampleMode,
                ushort segmentIndex,
                DataReadyCallback callback,
                nint parameter);

            /// <summary>
            /// Polled again and again during an asynchronous open. The handle and the completion
            /// flag are meaningful only once complete is true and the status is Ok.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000OpenUnitProgress")]
            public static extern StandardDriverStatusCode OpenUnitProgress(out DriverHandle handle,
                out short progress,
                out BOOL complete);

            /// <summary>
            /// sampleInterval is passed by reference, so the interval the driver actually uses can
            /// replace the requested one.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000RunStreaming")]
            public static extern StandardDriverStatusCode RunStreaming(DriverHandle handle,
                ref uint sampleInterval,
                Definitions.ReportedTimeUnits timeUnits,
                uint maxPreTriggerSamples,
                uint maxPostTriggerSamples,
                BOOL autoStop,
                uint downSampleRatio,
                uint overviewBufferSize);

            [DllImport("ps4000", EntryPoint = "ps4000SetChannel")]
            public static extern StandardDriverStatusCode SetChannel(DriverHandle handle,
                Definitions.Channel channel,
                BOOL enabled,
                BOOL dcCoupled,
                ChannelRange range);

            [DllImport("ps4000", EntryPoint = "ps4000SetProbe")]
            public static extern StandardDriverStatusCode SetProbe(DriverHandle handle,
                TimebaseIndex probe,
                ChannelRange range);

            /// <summary>
            /// The array is marshalled as a block of packed TriggerConditions structures, and count
            /// gives how many entries the driver reads.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000SetTriggerChannelConditions")]
            public static extern StandardDriverStatusCode SetTriggerChannelConditions(DriverHandle handle,
                TriggerConditions[] conditions,
                int count);

            /// <summary>
            /// The same applies here: count is a short, so more entries than short.MaxValue cannot
            /// be described.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000SetTriggerChannelProperties")]
            public static extern StandardDriverStatusCode SetTriggerChannelProperties(DriverHandle handle,
                ChannelTriggerSettings[] properties,
                short count,
                BOOL auxOutputEnable,
                int autoTriggerMilliseconds);

            [DllImport("ps4000", EntryPoint = "ps4000CloseUnit")]
            public static extern StandardDriverStatusCode CloseUnit(DriverHandle handle);

            /// <summary>
            /// As with GetValuesAsync, the callback must stay reachable for as long as the driver
            /// may still call it.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000GetStreamingLatestValues")]
            public static extern StandardDriverStatusCode GetStreamingLatestValues(
                DriverHandle handle,
                DataReadyCallback callback,
                nint parameter);

            /// <summary>
            /// timeInterval and maxSamples are outputs, valid only when the returned status is Ok.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000GetTimebase")]
            public static extern StandardDriverStatusCode GetTimebase(DriverHandle handle,
                uint timebase,
                int sampleCount,
                out int timeInterval,
                short oversample,
                out int maxSamples,
                ushort segmentIndex);

            [DllImport("ps4000", EntryPoint = "ps4000GetTriggerTimeOffset64")]
            public static extern StandardDriverStatusCode GetTriggerTimeOffset64(DriverHandle handle,
                out long time, out Definitions.ReportedTimeUnits timeUnits, ushort segmentIndex);

            /// <summary>
            /// Splits the device memory into segmentCount parts and reports how many samples fit in
            /// each. Later calls that take a segmentIndex refer to these segments.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000MemorySegments")]
            public static extern StandardDriverStatusCode MemorySegments(DriverHandle handle,
                ushort segmentCount, out int samplesPerSegment);

            [DllImport("ps4000", EntryPoint = "ps4000OpenUnitAsync")]
            public static extern StandardDriverStatusCode OpenUnitAsync(out short status);

            /// <summary>
            /// The parameter named callback is declared with the ChannelConfig type. The same
            /// delegate lifetime rule applies to it as to the other callbacks.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000RunBlock")]
            public static extern StandardDriverStatusCode RunBlock(DriverHandle handle,
                int preTriggerSamples,
                int postTriggerSamples,
                uint timebase,
                short oversample,
                out int timeIndisposed,
                ushort segmentIndex,
                ChannelConfig callback,
                nint parameter);

            /// <summary>
            /// A null buffer is allowed by the nullable array type. length should match the array's
            /// length when one is supplied.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000SetDataBuffer")]
            public static extern StandardDriverStatusCode SetDataBuffer(DriverHandle handle,
                Definitions.Channel channel,
                short[]? buffer,
                int length);

            /// <summary>
            /// Takes separate max and min arrays for one channel, either of which may be null.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000SetDataBuffers")]
            public static extern StandardDriverStatusCode SetDataBuffers(DriverHandle handle,
                Definitions.Channel channel,
                short[]? maxBuffer,
                short[]? minBuffer,
                int length);

            /// <summary>
            /// One direction per trigger source, in the fixed order A, B, C, D, external, aux.
            /// </summary>
            [DllImport("ps4000", EntryPoint = "ps4000SetTriggerChannelDirections")]
            public static extern
                StandardDriverStatusCode SetTriggerChannelDirections(DriverHandle handle,
                    Definitions.ThresholdDirection channelA,
                    Definitions.ThresholdDirection channelB,
                    Definitions.ThresholdDirection channelC,
                    Definitions.ThresholdDirection channelD,
                    Definitions.ThresholdDirection external,
                    Definitions.ThresholdDirection aux);

            [DllImport("ps4000", EntryPoint = "ps4000SetTriggerDelay")]
            public static extern StandardDriverStatusCode SetTriggerDelay(DriverHandle handle,
                uint delay);

            [DllImport("ps4000", EntryPoint = "ps4000Stop")]
            public static extern StandardDriverStatusCode Stop(DriverHandle handle);
        }
        #endregion

        public sealed partial class PS4000Channel : IChannel, ITriggerSource, IProbeSource
        {
            /// <summary>
            /// Refers back to the device that created the channel.
            /// </summary>
            private readonly PS4000 owner;
            private readonly IProbe[] builtInProbes;

            private readonly TriggerThresholdDirection thresholdDirection;
            private readonly double fullScaleValue;
            private readonly string name;
            /// <summary>
            /// The fields above are fixed when the channel is built. The fields below hold
            /// changeable state such as enablement, probe and range.
            /// </summary>
            private readonly RangeD[] availableRanges;

            private bool enabled;
            /// <summary>
            /// Null when no probe is active.
            /// </summary>
            private IProbe? activeProbe;
            private double rangeLow;
            private double lowerThreshold;
            private ChannelRange channelRange;
            private readonly int channelIndex;
            private bool isAcCoupled;
        }

        #region nested type: AsyncOpenResult

        /// <summary>
        ///     Represents the outcome of an asynchronous attempt to open a unit.
        /// </summary>
        public partial class AsyncOpenResult : AsyncOpenResult<PS4000>
        {
            /// <summary>
            /// Static, so one lock object is shared by every AsyncOpenResult instance and not just
            /// this one.
            /// </summary>
            private static readonly object initLock = new();

            /// <summary>
            ///     Gets the unit opening progress.
            /// </summary>
            /// <param name="progress">The opening progress reported by the driver.</param>
            protected override ProgressResult GetOpenUnitProgress(out short progress)
            {
                // The handle is stored on the device before any check, so Device.Handle always
                // reflects the latest poll, even one that failed.
                var status = DriverApi.OpenUnitProgress(out var handle,
                    out progress,
                    out var complete);
                Device.Handle = handle;
                // A negative progress value is only traced and does not by itself fail the open.
                if (progress < 0)
                    Tracer.WriteInfo($"DAL.Progress<0 {progress}", string.Empty);

                // The status is checked before the completion flag, so a failing call returns
                // Failure even when the open is still incomplete.
                if (status != StandardDriverStatusCode.Ok)
                {
                    Tracer.WriteInfo($"DAL.Success.{status} {Device.Handle}", string.Empty);
                    return ProgressResult.Failure;
                }

                // An Ok status with complete still false means the open is in progress, and the
                // caller should poll again.
                if (!(bool)complete)
                    return ProgressResult.Busy;

                // A completed open counts as success only if the SafeHandle-style handle is
                // neither closed nor invalid.
                return !Device.Handle.IsClosed && !Device.Handle.IsInvalid
                    ? ProgressResult.Success
                    : ProgressResult.Failure;
            }

            /// <inheritdoc />
            protected override void Dispose(bool disposing)
            {
                // The disposed flag makes the work in this class run at most once. base.Dispose is
                // still called on every call.
                if (!disposed)
                {
                    if (disposing)
                    {
                        // Monitor.Pulse is only legal while holding the lock, and it wakes one
                        // thread waiting on initLock. Resetting initialized under the same lock
                        // keeps the waiter from seeing a stale flag.
                        lock (initLock)
                        {
                            Monitor.Pulse(initLock);
                            initialized = false;
                        }
                    }

                    disposed = true;
                }

                base.Dispose(disposing);
            }
        }

        #endregion

        #region structures

        /// <summary>
        /// Holds a pair of values of the same type, for example the two buffers one channel may
        /// need.
        /// </summary>
        private struct ChannelBuffers<T>
        {
            public T First;
            public T Second;

            public ChannelBuffers(T first, T second)
            {
                this.First = first;
                this.Second = second;
            }

            /// <summary>
            /// Both fields receive the same value. If T is a reference type, First and Second then
            /// point to one shared instance.
            /// </summary>
            public ChannelBuffers(T value)
            {
                this.First = this.Second = value;
            }
        }

        /// <summary>
        /// Pack = 1 removes padding between the short, ushort and enum fields, so the managed
        /// layout is byte for byte what is sent to SetTriggerChannelProperties. Reordering fields
        /// changes the native meaning.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct ChannelTriggerSettings
        {
            public short Threshold;
            public ushort Hysteresis;
            public short Delay;
            public ushort Timeout;
            public Definitions.Channel Channel2;
            public TriggerThresholdMode ThresholdMode;

            /// <summary>
            /// Maps the constructor arguments onto the packed fields, with hysteresis written to
            /// two of them.
            /// </summary>
            public ChannelTriggerSettings(
                Definitions.Channel channel,
                TriggerThresholdMode thresholdMode,
                short thresholdMajor,
                short thresholdMinor,
                ushort hysteresis)
            {
                this.Threshold = thresholdMajor;
                this.Hysteresis = hysteresis;
                this.Delay = thresholdMinor;
                this.Timeout = hysteresis;
                this.Channel2 = channel;
                this.ThresholdMode = thresholdMode;
            }

            /// <inheritdoc />
            public override readonly string ToString()
            {
                var builder = new StringBuilder();
                builder.Append("Channel: ");
                builder.Append(Channel2);
                builder.Append(" ThresholdMode: ");
                builder.Append(ThresholdMode);
                builder.Append(" ThresholdMajor: ");
                builder.Append(Threshold);
                builder.Append(" HysteresisMajor: ");
                builder.Append(Hysteresis);
                builder.Append(" ThresholdMinor: ");
                builder.Append(Delay);
                builder.Append(" HysteresisMinor: ");
                builder.Append(Timeout);
                return builder.ToString();
            }
        }

        /// <summary>
        /// Seven states in the positional order A, B, C, D, external, aux and pulse-width
        /// qualifier. Field order is part of the native layout, so it must not be changed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TriggerConditions
        {
            public Definitions.TriggerState Condition1;
            public Definitions.TriggerState Condition2;
            public Definitions.TriggerState Condition3;
            public Definitions.TriggerState Condition4;
            public Definitions.TriggerState Condition5;
            public Definitions.TriggerState Condition6;
            public Definitions.TriggerState Condition7;

            /// <summary>
            /// Fills all seven positions with one value, for instance the same state for every
            /// source, by chaining to the private constructor.
            /// </summary>
            public TriggerConditions(Definitions.TriggerState value)
                : this(value, value, value, value, value, value, value)
            {
            }

            /// <summary>
            /// Private, so outside code can only build a structure where every position holds the
            /// same value.
            /// </summary>
            private TriggerConditions(
                Definitions.TriggerState channelA,
                Definitions.TriggerState channelB,
                Definitions.TriggerState channelC,
                Definitions.TriggerState channelD,
                Definitions.TriggerState external,
                Definitions.TriggerState aux,
                Definitions.TriggerState pulseWidthQualifier)
            {
                this.Condition1 = channelA;
                this.Condition2 = channelB;
                this.Condition3 = channelC;
                this.Condition4 = channelD;
                this.Condition5 = external;
                this.Condition6 = aux;
                this.Condition7 = pulseWidthQualifier;
            }

            /// <inheritdoc />
            public override readonly string ToString()
            {
                var builder = new StringBuilder();
                builder.Append("ChannelA: ");
                builder.Append(Condition1);
                builder.Append(" ChannelB: ");
                builder.Append(Condition2);
                builder.Append(" ChannelC: ");
                builder.Append(Condition3);
                builder.Append(" ChannelD: ");
                builder.Append(Condition4);
                builder.Append(" External: ");
                builder.Append(Condition5);
                builder.Append(" Aux: ");
                builder.Append(Condition6);
                builder.Append(" PulseWidthQualifier: ");
                builder.Append(Condition7);
                return builder.ToString();
            }
        }

        #endregion
    }
}
