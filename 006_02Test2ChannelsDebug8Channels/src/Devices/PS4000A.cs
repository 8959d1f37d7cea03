/*
 * Implements the probe, open, capture and disposal operations of the PS4000A driver, plus static
 * helpers for shared events and probe LEDs. The DriverApi calls shown here run under DriverLock
 * and pass the device Handle, with channels converted by Definitions.TranslateToPS4000AChannel.
 * Opening takes two calls: BeginOpen sets the state to Opening and returns an AsyncOpenResult, and
 * EndOpen, once that result has completed, sets the state to Closed or Idle and calls Open only
 * for Idle. Capture starts from Idle with at least one enabled channel and applies channel
 * settings first. GetData then picks the read path that matches the capture mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using Velbebex.Common;
using Velbebex.Common.Dal.Adc;
using static Velbebex.Common.Dal.Adc.PS4000AProbeLeds;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Probes;
using Velbebex.Interfaces.DalDefinitions.Probes;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace Velbebex.Devices;

/// <summary>
/// A class representing the main interface to the
/// PS4000A series oscilloscopes.
/// </summary>
public sealed partial class PS4000A : BaseDevice, IDeviceDriver, IProbeInteractionDevice
{
    /// <inheritdoc/>
    public StandardDriverStatusCode SetProbeUserActionCallback(ProbeUserActionCallback callback)
    {
        return (StandardDriverStatusCode)(-1);
    }

    /// <inheritdoc />
    public Tuple<StandardDriverStatusCode, bool> ProbeRequiresCalibration(Definitions.Channel channel)
    {
        lock (DriverLock)
        {
            using var log = new FunctionLog("channel =", channel);
            // A one-element buffer that the driver fills; its single value reports whether the
            // probe on this channel needs calibration.
            var requires = new ushort[1];
            var statusCode =
                DriverApi.CalibrateProbe(
                    this.Handle,
                    Definitions.TranslateToPS4000AChannel(channel),
                    requires);
            // Any nonzero value counts as requiring calibration, so 0 gives false and 1 or 2 give
            // true.
            var requiresCalibration = requires[0] > 0;
            return Tuple.Create(statusCode, requiresCalibration);
        }
    }

    /// <inheritdoc />
    public StandardDriverStatusCode CalibrateProbe(Definitions.Channel channel)
    {
        lock (DriverLock)
        {
            using var log = new FunctionLog("channel =", channel);
            return
                DriverApi.CalibrateProbe(
                    this.Handle,
                    Definitions.TranslateToPS4000AChannel(channel),
                    null);
        }
    }

    /// <summary>
    /// Set the axis associated with the channel for an accelerometer probe.
    /// </summary>
    /// <param name="channel">
    /// The channel.
    /// </param>
    /// <param name="axis">
    /// The axis.  See <see cref="AccelerometerAxis"/>.
    /// </param>
    public StandardDriverStatusCode SetAccelerometerProbeAxis(Definitions.Channel channel, AccelerometerAxis axis)
    {
        lock (DriverLock)
        {
            using var log = new FunctionLog($"channel = {channel}, axis = {axis}");
            return
                DriverApi.SetAccelerometerProbeAxis(
                    this.Handle,
                    Definitions.TranslateToPS4000AChannel(channel),
                    axis);
        }
    }

    /// <inheritdoc/>
    public override IDeviceProbeStatus[]? GetChannelProbeStatuses()
    {
        // Returns the cached array without taking DriverLock, so callers must allow for null.
        return probeStatuses;
    }

    /// <summary>
    /// Begins the asynchronous open of the device.
    /// </summary>
    /// <returns>
    /// The result of the asynchronous open operation.
    /// </returns>
    /// <remarks>
    /// <para>
    /// On completion the <see cref="PS4000A.State"/> will be set to
    /// <see cref="DeviceStates.Closed"/> if the device could not be
    /// opened.  On success the state will be <see cref="DeviceStates.Idle"/>.
    /// </para>
    /// </remarks>
    public AsyncOpenResult<PS4000A> BeginOpen()
    {
        // The state is set before the result object is built, so the device reads as Opening while
        // the open is pending.
        State = DeviceStates.Opening;

        return new AsyncOpenResult(this);
    }

    /// <summary>
    /// Completes the asynchronous open operation.
    /// </summary>
    /// <param name="result">
    /// The result from <see cref="BeginOpen()"/>.
    /// </param>
    /// <exception cref="ArgumentException">
    /// <para>
    /// The <paramref name="result"/> is not that returned from
    /// <see cref="BeginOpen()"/>.
    /// </para>
    /// </exception>
    /// <exception cref="InvalidOperationException">
    /// <para>
    /// This call has been made too early.  You must wait until the returned
    /// <see cref="AsyncOpenResult.IsCompleted"/> property indicates that the
    /// operation has completed.
    /// </para>
    /// </exception>
    public void EndOpen(AsyncOpenResult<PS4000A> result)
    {
        // The result must be the one created for this same instance. A result from another PS4000A
        // is rejected even if it has completed.
        if (!ReferenceEquals(result.Device, this))
        {
            throw new ArgumentException("Incorrect result passed.", nameof(result));
        }

        if (!result.IsCompleted)
        {
            throw new InvalidOperationException("Wait for operation to complete before calling EndOpen.");
        }

        // Timeout and Locked both end as Closed and Opened ends as Idle. Any other outcome leaves
        // State unchanged.
        switch (result.GetState())
        {
            case AsyncOpenResult<PS4000A>.States.Timeout:
            case AsyncOpenResult<PS4000A>.States.Locked:
                State = DeviceStates.Closed;
                break;

            case AsyncOpenResult<PS4000A>.States.Opened:
                State = DeviceStates.Idle;
                break;
        }

        // The result is disposed on every completed path. Open then runs only after the outcome
        // set the state to Idle.
        result.Dispose();
        if (State == DeviceStates.Idle)
        {
            Open();
        }
    }

    /// <inheritdoc />
    public override void Ping()
    {
        // The LED flash is sent only in Idle, so Ping does nothing while opening, capturing or
        // disconnected. Driver errors go to HandleDriverException instead of reaching the caller.
        if (State == DeviceStates.Idle)
        {
            try
            {
                lock (DriverLock)
                {
                    CheckDriverStatus(DriverApi.FlashLed(this.Handle, 0));
                }
            }
            catch (Exception e)
            {
                HandleDriverException(e);
            }
        }
    }

    /// <inheritdoc />
    public override void CloseUnit()
    {
        lock (DriverLock)
        {
            // The status returned by the driver is not checked here.
            DriverApi.CloseUnit(Handle);
        }
    }

    /// <inheritdoc />
    public override void DisableAllChannels()
    {
        this.CheckHandleState();

        Thread.Sleep(5);

        // In Idle each channel is disabled in turn. Disconnected returns quietly, and any other
        // state throws.
        if (this.State == DeviceStates.Idle)
        {
            for (var i = 0; i < this.channels.Length; ++i)
            {
                this.channels[i].Disable();
            }
        }
        else if (this.State != DeviceStates.Disconnected)
        {
            throw new InvalidOperationException("Disable channels not valid in this state.");
        }
    }

    /// <inheritdoc />
    public override void ResetAllChannels()
    {
        this.CheckHandleState();

        if (this.State != DeviceStates.Idle)
        {
            throw new InvalidOperationException("Invalid in this state.");
        }

        for (var i = 0; i < this.channels.Length; ++i)
        {
            var channel = this.channels[i];

            // The probe is cleared before the range is reset, so each channel returns to a plain
            // state.
            channel.Probe = null;

            // Takes the last entry of AvailableRanges, which assumes the list is not empty. An
            // empty list would throw IndexOutOfRangeException.
            channel.Range = channel.AvailableRanges[^1];
            channel.Disable();
        }
    }

    /// <inheritdoc />
    public override CalibrationProcessResult CalibrateChannel(int channelIndex)
    {
        // Delegates to the probe model's calibrator for this index, always passing true as the
        // second argument.
        return this.probeModel.Calibrator.CalibrateProbe(channelIndex, true);
    }

    /// <inheritdoc />
    public override void StartCapture()
    {
        this.CheckHandleState();

        switch (State)
        {
            case DeviceStates.Idle:
                break;

            case DeviceStates.Disconnected:
                throw new ConverterDisconnectedException();

            default:
                throw new ConverterException("Invalid in this state.");
        }

        // At least one enabled channel is needed. Otherwise the capture is refused before any
        // settings reach the driver.
        if (!channels.Any(channel => channel.Enabled))
        {
            throw new ConverterException("No channels are enabled.");
        }

        this.ApplyChannelSettings();
        // Cleared before the capture starts, so data from an earlier capture is not reported as
        // ready.
        this.dataReady = false;

        // Block mode moves on through UpdateState, while streaming arms the capture right away.
        // Any other mode throws.
        switch (this.captureMode)
        {
            case CaptureMode.Block:
                this.UpdateState();
                break;

            case CaptureMode.Streaming:
                if (State == DeviceStates.Disconnected)
                {
                    throw new ConverterDisconnectedException();
                }

                if (State != DeviceStates.Idle)
                {
                    throw new ConverterException("Invalid in this state.");
                }

                this.ArmCapture();
                break;

            default:
                throw new ConverterException("Invalid capture mode.");
        }
    }

    /// <inheritdoc />
    public override void StopCapture()
    {
        // Closed, Disconnected and Idle all return without sending a stop.
        if (State != DeviceStates.Closed)
        {
            if (this.State == DeviceStates.Disconnected || this.State == DeviceStates.Idle)
            {
                return;
            }

            // The driver stop is sent only when isCapturing is false. The state then returns to
            // Idle even if the stop failed, because the exception has already been handled.
            if (!this.isCapturing)
            {
                try
                {
                    lock (DriverLock)
                    {
                        CheckDriverStatus(DriverApi.Stop(Handle));
                    }
                }
                catch (Exception e)
                {
                    HandleDriverException(e);
                }
                this.State = DeviceStates.Idle;
            }
        }
    }

    /// <inheritdoc />
    public override Signal[] GetData()
    {
        Signal[] signals;
        // Block mode reads through ReadPinnedSignals and streaming through ReadSignals, so
        // captureMode must still match the mode the capture was started in.
        switch (this.captureMode)
        {
            case CaptureMode.Block:
                signals = this.ReadPinnedSignals();

                break;

            case CaptureMode.Streaming:
                signals = this.ReadSignals();
                break;

            default:
                throw new InvalidOperationException($"Invalid CaptureMode {this.captureMode}");
        }

        return signals;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // Index 0 shows the serial once, for example "PS4000A (S_B_N)". Any other index repeats
        // it, giving "PS4000A (S_S_B_N)".
        if (this.deviceIndex == 0)
        {
            return $"PS4000A ({this.deviceSerial}_{this.deviceInformation.Batch}_{this.deviceInformation.Serial})";
        }

        return $"PS4000A ({this.deviceSerial}_{this.deviceSerial}_{this.deviceInformation.Batch}_{this.deviceInformation.Serial})";
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (!this.isDisposed)
        {
            // The flag is set first, so a second Dispose skips the cleanup. base.Dispose still
            // runs on every call.
            this.isDisposed = true;
            if (disposing)
            {
                try
                {
                    this.probeSubscription?.Dispose();
                    this.probeModel?.Dispose();
                    // Streaming is stopped before Close, after the probe subscription and model
                    // are released.
                    if (this.State == DeviceStates.Streaming)
                    {
                        this.StopCapture();
                    }

                    this.Close();
                }
                catch (Exception)
                {
                    // don't propagate exceptions from here - dispose should never throw
                }
            }
        }

        base.Dispose(disposing);
    }

    private static void RaisePrimaryEvent(object? sender, EventArgs e)
    {
        // Forwards the event to the static connectionHandler, if one is attached, keeping the
        // original sender and arguments.
        connectionHandler?.Invoke(sender, e);
    }

    private static void RaiseSecondaryEvent(object? sender, EventArgs e)
    {
        // Forwards the event to the static removalHandler in the same way, and does nothing when
        // none is attached.
        removalHandler?.Invoke(sender, e);
    }

    private static int MapCode(int code)
    {
        // Only two inputs are mapped: 1 gives 3 and 3 gives 4. Every other code, such as 2 or 0,
        // gives -1.
        switch (code)
        {
            case 1:
                return 3;

            case 3:
                return 4;

            default:
                return -1;
        }
    }

    private static void DisposeSharedEvent(object? sender, EventArgs e)
    {
        // Disposes the static notifier and clears it, so later calls find null and do nothing. If
        // Dispose throws, the exception is swallowed and the field keeps its value.
        if (SharedNotifier != null)
        {
            try
            {
                SharedNotifier.Dispose();
                SharedNotifier = null;
            }
            catch (Exception)
            {
            }
        }
    }

    private static ProbeLedColour[] BuildProbeLeds(List<ProbeColour> colours, Definitions.Channel channel)
    {
        // The array has one slot per colour, filled in list order, so an empty list gives an empty
        // array.
        ProbeLedColour[] ledArray = new ProbeLedColour[colours.Count];
        int i = 0;
        foreach (ProbeColour colour in colours)
        {
            ledArray[i] = BuildProbeLed(colour, channel);
            ++i;
        }
        return ledArray;
    }

    private static ProbeLedColour BuildProbeLed(ProbeColour colour, Definitions.Channel channel)
    {
        // Starts from a default struct, then sets the channel, the LED position, and red, green
        // and blue into the three flag fields in that order.
        ProbeLedColour nativeColour = default;
        nativeColour.TargetChannel = channel;
        nativeColour.LedPosition = colour.Position;
        nativeColour.FlagOne = colour.Colour.Red;
        nativeColour.FlagTwo = colour.Colour.Green;
        nativeColour.FlagThree = colour.Colour.Blue;
        return nativeColour;
    }
}
