/*
 * Opens an oscilloscope device, pushes its channel and trigger settings to the native driver, and
 * moves driver data into managed per-channel arrays. Open sizes the channel, pinned-buffer,
 * managed-buffer and probe-status arrays from the device's first info field, and every later
 * method indexes those arrays by channel number, so Open has to run first. ApplyChannelSettings
 * makes each driver call while holding the shared BaseDevice.DriverLock. The block and streaming
 * callbacks copy samples out of pinned buffers and raise data-ready events. Driver failures go
 * through HandleDriverException and FailAndClose, which set State, close the device and throw
 * typed exceptions.
 */
using System;
using System.Globalization;
using System.Text;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Drivers;
using Velbebex.Devices.Triggers;
using static Velbebex.Common.DalDefinitions.Definitions;

namespace Velbebex.Devices;

///<summary>
/// GarraRio 4000A Series Oscilloscope
///</summary>
public sealed partial class PS4000A : BaseDevice, IVelbebexDevice, IProbeInteractionDevice
{
    #region Private Methods

    private void Open()
    {
        // Reading the info fields and creating the probe model share one try block, so any failure
        // becomes a single converter exception raised through FailAndClose. FailAndClose always
        // throws, so the code after the catch never runs on a failed open.
        try
        {
            deviceSerial = GetFirstInfoField();
            deviceIndex = ParseInfoFieldInt();
            string[] infoFields = GetInfoFields();
            // The device-information record is built from two localized strings, the serial, the
            // index formatted with a localized format string, and two info fields picked by
            // constant indices.
            deviceInformation = new VelbebexDeviceInformation(LocalizedStrings.GetString(48202), deviceSerial.ToString(), deviceIndex.ToString(LocalizedStrings.GetString(48221), CultureInfo.InvariantCulture), infoFields[ConstantProvider.GetInt32(0)], infoFields[ConstantProvider.GetInt32(1)], LocalizedStrings.GetString(48216) + deviceSerial);
            string model = deviceSerial;
            // The first info field is compared against several localized strings to pick a probe
            // kind. If it matches none of them, no probe model is created here and probeModel
            // keeps its previous value.
            if (model == LocalizedStrings.GetString(48192) || model == LocalizedStrings.GetString(48175))
            {
                CreateProbeModel(ConstantProvider.GetInt32(3));
            }
            else if (model == LocalizedStrings.GetString(48169) || model == LocalizedStrings.GetString(48179))
            {
                CreateProbeModel(ConstantProvider.GetInt32(6));
            }
            else if (model == LocalizedStrings.GetString(48189))
            {
                CreateProbeModel(ConstantProvider.GetInt32(115));
            }
        }
        catch (Exception)
        {
            FailAndClose(new ConverterException(LocalizedStrings.GetString(48135)));
        }

        long primaryCapability = ConstantProvider.GetInt32(1071);
        long secondaryCapability = ConstantProvider.GetInt32(1072);
        // The channel count comes from one character of the serial, at the index given by a
        // constant, parsed as a decimal digit. For example, if that character is '4', four
        // channels, four buffer pairs and four probe-status slots are allocated. A non-digit
        // character makes int.Parse throw, and this code sits outside the try block.
        char channelDigit = deviceSerial.ToString(CultureInfo.InvariantCulture)[ConstantProvider.GetInt32(1)];
        int channelCount = int.Parse(channelDigit.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        probeStatuses = new IDeviceProbeStatus[channelCount];
        deviceCapabilities = new VelbebexDeviceCapabilities(primaryCapability, secondaryCapability);
        autoTrigger = new AutoTriggerSettings(this);
        timeBase = new PS4000ATimeBase(this);
        channels = new PS4000AChannel[channelCount];
        // Each channel is created with its own index and the shared ScalingFactor. The index later
        // becomes the driver Channel value in ApplyChannelSettings.
        for (int index = ConstantProvider.GetInt32(0); index < channels.Length; index += ConstantProvider.GetInt32(1))
        {
            channels[index] = CreateChannel(this, index, ScalingFactor);
        }
        // Both buffer arrays have one entry per channel, so the callbacks can address the pinned
        // source and the managed destination with the same index.
        pinnedBuffers = new ChannelBuffer<PinnedArray<short>>[channels.Length];
        channelBuffers = new ChannelBuffer<short[]>[channels.Length];
        // State is set only after every array exists, so anything that checks State sees a fully
        // built device.
        State = (DeviceStates)ConstantProvider.GetInt32(3);
    }

    /// <summary>
    /// Builds the probe model on the current driver handle and subscribes UpdateProbeStatuses to
    /// its probe stream. The subscription is kept in probeSubscription so it stays reachable after
    /// this method returns.
    /// </summary>
    private void CreateProbeModel(int probeKind)
    {
        probeModel = new DeviceProbeModel(GetDeviceHandle(), probeKind, this, ConstantProvider.GetInt32(0) != 0);
        DeviceProbeModel model = probeModel;
        probeSubscription = model == null
            ? null
            : model.Probes.Subscribe(UpdateProbeStatuses);
    }

    /// <summary>
    /// Has the driver's block-ready callback signature. It ignores the handle, the status and the
    /// parameter, sets the dataReady flag and raises OnDataReady.
    /// </summary>
    private void HandleBlockReady(DriverHandle handle, StandardDriverStatusCode status, nint parameter)
    {
        dataReady = ConstantProvider.GetInt32(1) != 0;
        OnDataReady(this, EventArgs.Empty);
    }

    /// <summary>
    /// Tests the overflow bit mask against four masks in a fixed order and reports only the first
    /// match. A value matching several masks is reported as the earliest one. If none match,
    /// OnOverRange is raised with a constant meaning no listed mask was hit, so a report is made on
    /// every call.
    /// </summary>
    private void RaiseOverRangeFlags(short overflow)
    {
        if ((overflow & ConstantProvider.GetInt32(1)) == ConstantProvider.GetInt32(1))
        {
            OnOverRange(ConstantProvider.GetInt32(1), EventArgs.Empty);
            return;
        }
        if ((overflow & ConstantProvider.GetInt32(3)) == ConstantProvider.GetInt32(3))
        {
            OnOverRange(ConstantProvider.GetInt32(3), EventArgs.Empty);
            return;
        }
        if ((overflow & ConstantProvider.GetInt32(6)) == ConstantProvider.GetInt32(6))
        {
            OnOverRange(ConstantProvider.GetInt32(4), EventArgs.Empty);
            return;
        }
        if ((overflow & ConstantProvider.GetInt32(115)) == ConstantProvider.GetInt32(115))
        {
            OnOverRange(ConstantProvider.GetInt32(6), EventArgs.Empty);
            return;
        }
        OnOverRange(ConstantProvider.GetInt32(0), EventArgs.Empty);
    }

    /// <summary>
    /// Streaming callback: copies sampleCount samples, starting at startIndex in each enabled
    /// channel's two pinned buffers, into the managed arrays. Disabled channels are skipped, so
    /// their managed arrays stay as they were.
    /// </summary>
    private void CopyStreamingData(DriverHandle handle, int sampleCount, uint startIndex, short overflow, uint triggerAt, short triggered, short autoStop, nint parameter)
    {
        // In this state the samples are appended. For example, with an existing array of 1000 and
        // sampleCount 200, the array is resized to 1200 and the new samples land at positions 1000
        // to 1199. Over-range flags are raised only in this state.
        if ((int)_state == ConstantProvider.GetInt32(4))
        {
            RaiseOverRangeFlags(overflow);
            for (int index = ConstantProvider.GetInt32(0); index < channels.Length; index += ConstantProvider.GetInt32(1))
            {
                if (!channels[index].Enabled)
                {
                    continue;
                }

                if (channelBuffers[index].First == null)
                {
                    channelBuffers[index].First = new short[sampleCount];
                }
                else
                {
                    Array.Resize(ref channelBuffers[index].First, channelBuffers[index].First.Length + sampleCount);
                }
                Array.Copy(pinnedBuffers[index].First.Target, (int)startIndex, channelBuffers[index].First, channelBuffers[index].First.Length - sampleCount, sampleCount);

                if (channelBuffers[index].Second == null)
                {
                    channelBuffers[index].Second = new short[sampleCount];
                }
                else
                {
                    Array.Resize(ref channelBuffers[index].Second, channelBuffers[index].Second.Length + sampleCount);
                }
                Array.Copy(pinnedBuffers[index].Second.Target, (int)startIndex, channelBuffers[index].Second, channelBuffers[index].Second.Length - sampleCount, sampleCount);
            }
        }
        else if ((int)_state == ConstantProvider.GetInt32(3))
        {
            for (int index = ConstantProvider.GetInt32(0); index < channels.Length; index += ConstantProvider.GetInt32(1))
            {
                if (!channels[index].Enabled)
                {
                    continue;
                }

                channelBuffers[index].First = new short[sampleCount];
                Array.Copy(pinnedBuffers[index].First.Target, (int)startIndex, channelBuffers[index].First, channelBuffers[index].First.Length - sampleCount, sampleCount);
                channelBuffers[index].Second = new short[sampleCount];
                Array.Copy(pinnedBuffers[index].Second.Target, (int)startIndex, channelBuffers[index].Second, channelBuffers[index].Second.Length - sampleCount, sampleCount);
            }
        }
        // Raised after every callback, including when _state matches neither branch and nothing
        // was copied.
        OnDataReady(this, EventArgs.Empty);
    }

    private void RaiseDataReady()
    {
        // The handler is copied to a local before the null test, so an unsubscribe on another
        // thread between the test and the call cannot leave a null delegate to invoke.
        EventHandler handler = captureModeHandler;
        if (handler == null)
        {
            return;
        }
        handler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Pushes channel, timebase and trigger settings to the driver in that order. A step that fails
    /// throws before any later step runs, so the driver can be left partly configured.
    /// </summary>
    private void ApplyChannelSettings()
    {
        StandardDriverStatusCode status = (StandardDriverStatusCode)ConstantProvider.GetInt32(0);
        // The status variable is shared across iterations and steps. Each driver call overwrites
        // it, and it is checked right after. Its starting value comes from a constant cast to the
        // status type.
        for (int index = ConstantProvider.GetInt32(0); index < channels.Length; index += ConstantProvider.GetInt32(1))
        {
            PS4000AChannel channel = channels[index];
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    Channel driverChannel = (Channel)index;
                    if (channel.Enabled)
                    {
                        // The coupling argument is 1 for an AC-coupled channel and 0 otherwise:
                        // the 1u or 0u is compared with a constant and mapped back to 1 or 0.
                        status = CheckDriverStatus(DriverApi.SetChannel(Handle, driverChannel, (BOOL)(ConstantProvider.GetInt32(1) != 0), (short)((channel.IsAcCoupled() ? 1u : 0u) > (uint)ConstantProvider.GetInt32(0) ? 1 : 0), channel.GetInputRange(), ScalingFactor));
                        if (status == StandardDriverStatusCode.Ok && channel.BandWidthLimit.HasValue)
                        {
                            status = CheckDriverStatus(DriverApi.SetBandwidthFilter(Handle, driverChannel, channel.BandWidthLimit.Value));
                            // One specific status code returned by the bandwidth-filter call is
                            // turned back into the constant-derived status, so that code is not
                            // treated as a channel failure.
                            if ((int)status == ConstantProvider.GetInt32(1073))
                            {
                                status = (StandardDriverStatusCode)ConstantProvider.GetInt32(0);
                            }
                        }
                    }
                    else
                    {
                        // A disabled channel is still sent to the driver, with a constant range
                        // and a zero-derived coupling value, so every channel index gets a
                        // SetChannel call.
                        status = CheckDriverStatus(DriverApi.SetChannel(Handle, driverChannel, (BOOL)(ConstantProvider.GetInt32(0) != 0), (short)ConstantProvider.GetInt32(0), (ChannelRange)ConstantProvider.GetInt32(121), ScalingFactor));
                    }
                }
            }
            catch (Exception exception)
            {
                // HandleDriverException never returns normally. Each of its branches throws, so
                // the status check below runs only when no exception occurred.
                HandleDriverException(exception);
            }
            if (status != StandardDriverStatusCode.Ok)
            {
                throw new ConverterWithStatusException($"{LocalizedStrings.GetString(48372)}{index}{LocalizedStrings.GetString(48289)}{status}{LocalizedStrings.GetString(48153)}{ScalingFactor}{LocalizedStrings.GetString(48367)}{channel.GetInputRange()}", status);
            }
        }

        // The timebase is validated against the current sample count and BufferLength only in the
        // capture mode matching this constant. The out values are discarded, and only the status
        // matters.
        if ((int)captureMode == ConstantProvider.GetInt32(1))
        {
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    status = CheckDriverStatus(DriverApi.GetTimebase(Handle, timeBase.GetTimebaseIndex(), (int)timeBase.Count, out _, out _, BufferLength));
                }
            }
            catch (Exception exception)
            {
                HandleDriverException(exception);
            }
            if (status != StandardDriverStatusCode.Ok)
            {
                throw new ConverterException(LocalizedStrings.GetString(48311));
            }
        }

        // A trigger is configured only when its source is one of this device's channels. Any other
        // source, or none, takes the else branch, which clears the trigger conditions by passing
        // null.
        PS4000AChannel triggerSource = Trigger.Source as PS4000AChannel;
        if (triggerSource != null)
        {
            try
            {
                TriggerChannelProperties[] properties = new TriggerChannelProperties[channels.Length];
                for (int index = ConstantProvider.GetInt32(0); index < channels.Length; index += ConstantProvider.GetInt32(1))
                {
                    // Every channel gets threshold properties, not just the trigger source. The
                    // hysteresis value is the channel's full-scale code plus a constant, truncated
                    // to ushort.
                    properties[index] = new TriggerChannelProperties((Channel)index, (TriggerThresholdMode)ConstantProvider.GetInt32(0), channels[index].GetUpperThresholdCode(), channels[index].GetLowerThresholdCode(), (ushort)(channels[index].GetFullScaleCode() + ConstantProvider.GetInt32(1074)));
                }
                lock (BaseDevice.DriverLock)
                {
                    // The auto-trigger time is scaled by a constant factor and truncated to int.
                    // This status is checked directly, without going through CheckDriverStatus.
                    status = DriverApi.SetTriggerChannelProperties(Handle, properties, (short)properties.Length, (BOOL)(ConstantProvider.GetInt32(0) != 0), (int)(autoTrigger.AutoTrigger * ConstantProvider.GetScale(6)));
                }
            }
            catch (Exception exception)
            {
                HandleDriverException(exception);
            }
            if (status != StandardDriverStatusCode.Ok)
            {
                throw new ConverterException(LocalizedStrings.GetString(48270));
            }

            try
            {
                ChannelThresholdSettings direction = default;
                direction.Direction = autoTrigger.GetThresholdDirection();
                // The direction entry uses the auto-trigger source cast to PS4000AChannel. A
                // source of another type throws InvalidCastException here, which
                // HandleDriverException rethrows.
                direction.Channel3 = (PS4000A_Channel)((PS4000AChannel)autoTrigger.Source).GetChannelIndex();
                TriggerChannelProperties condition = default;
                condition.SourceChannel = (Channel)((PS4000AChannel)Trigger.Source).GetChannelIndex();
                condition.UpperThreshold2 = (short)(autoTrigger.Value * ConstantProvider.GetScale(6));
                condition.LowerThreshold2 = (short)(autoTrigger.Value * ConstantProvider.GetScale(6));
                lock (BaseDevice.DriverLock)
                {
                    status = CheckDriverStatus(DriverApi.SetTriggerChannelDirections(Handle, new[] { direction }, (short)ConstantProvider.GetInt32(1)));
                }
            }
            catch (Exception exception)
            {
                HandleDriverException(exception);
            }
            if (status != StandardDriverStatusCode.Ok)
            {
                throw new ConverterException(LocalizedStrings.GetString(48503));
            }

            try
            {
                lock (BaseDevice.DriverLock)
                {
                    status = CheckDriverStatus(SetChannelTrigger(Handle, (Channel)triggerSource.GetChannelIndex()));
                }
            }
            catch (Exception exception)
            {
                HandleDriverException(exception);
            }
            if (status != StandardDriverStatusCode.Ok)
            {
                throw new ConverterException(LocalizedStrings.GetString(48476));
            }

            try
            {
                lock (BaseDevice.DriverLock)
                {
                    // The trigger delay is set from a constant.
                    status = CheckDriverStatus(DriverApi.SetTriggerDelay(Handle, (uint)ConstantProvider.GetInt32(0)));
                }
            }
            catch (Exception exception)
            {
                HandleDriverException(exception);
            }
            if (status != StandardDriverStatusCode.Ok)
            {
                throw new ConverterException(LocalizedStrings.GetString(48433));
            }
        }
        else
        {
            try
            {
                lock (BaseDevice.DriverLock)
                {
                    status = CheckDriverStatus(SetTriggerConditions(Handle, null));
                }
            }
            catch (Exception exception)
            {
                HandleDriverException(exception);
            }
            if (status != StandardDriverStatusCode.Ok)
            {
                throw new ConverterException(LocalizedStrings.GetString(48476));
            }
        }
    }

    /// <summary>
    /// Closed is tested before invalid, so a closed handle always reports not-found. Each case sets
    /// its own device state before throwing.
    /// </summary>
    private void CheckHandleState()
    {
        if (Handle.IsClosed)
        {
            State = (DeviceStates)ConstantProvider.GetInt32(0);
            throw new ConverterNotFoundException();
        }
        if (Handle.IsInvalid)
        {
            State = (DeviceStates)ConstantProvider.GetInt32(6);
            throw new ConverterDisconnectedException();
        }
    }

    /// <summary>
    /// A missing native library or a missing entry point closes the device and throws a
    /// driver-specific exception through FailAndClose. Every other exception is rethrown.
    /// </summary>
    private void HandleDriverException(Exception exception)
    {
        if (exception is DllNotFoundException)
        {
            FailAndClose(new ConverterDriverNotFoundException());
            return;
        }
        if (exception is EntryPointNotFoundException)
        {
            FailAndClose(new ConverterDriverVersionException());
            return;
        }
        throw exception;
    }

    /// <summary>
    /// Sets the failure state and closes the device before throwing, so callers see the device
    /// already closed when they catch the exception. This method never returns.
    /// </summary>
    private void FailAndClose(Exception exception)
    {
        State = (DeviceStates)ConstantProvider.GetInt32(6);
        Close();
        throw exception;
    }

    /// <summary>
    /// Updates that arrive before Open has created probeStatuses are dropped. Each probe is stored
    /// at its own Channel index, so a later entry for the same channel overwrites an earlier one.
    /// Listeners are notified once per update.
    /// </summary>
    private void UpdateProbeStatuses(VelbebexConnectStatusUpdate update)
    {
        if (update == null || probeStatuses == null)
        {
            return;
        }
        IDeviceProbeStatus[] probes = update.DeviceProbes;
        for (int index = ConstantProvider.GetInt32(0); index < probes.Length; index += ConstantProvider.GetInt32(1))
        {
            IDeviceProbeStatus probe = probes[index];
            probeStatuses[probe.Channel] = probe;
        }
        OnIntelligentProbeStateChanged();
    }

    #endregion

    #region Properties

    public static Version Version
    {
        get
        {
            string info;
            // The status returned by GetDriverInfo is ignored, so a failed call still hands its
            // output string to ParseVersion.
            GetDriverInfo(new DriverHandle((short)ConstantProvider.GetInt32(0)), out info, (InfoType)ConstantProvider.GetInt32(0));
            return VersionUtilities.ParseVersion(info);
        }
    }

    public static string Path
    {
        get
        {
            string info;
            // Same query as Version with a different info type. The string is returned as is, with
            // the status ignored.
            GetDriverInfo(new DriverHandle((short)ConstantProvider.GetInt32(0)), out info, (InfoType)ConstantProvider.GetInt32(9));
            return info;
        }
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Returns the platform-specific file name of the 4000a driver.
    /// </summary>
    /// <returns>string</returns>
    private static string GetDriverFileName()
    {
        // The driver file name is a localized string resource formatted for the current platform.
        return VersionUtilities.FormatPathForPlatform(LocalizedStrings.GetString(48405));
    }

    /// <summary>
    /// Reads a driver information string of the given type.
    /// </summary>
    private static StandardDriverStatusCode GetDriverInfo(DriverHandle handle, out string info, InfoType infoType)
    {
        // The first call passes no buffer and only reads the size needed. The second call fills a
        // StringBuilder created with that capacity. A failed first call returns its status with an
        // empty string.
        StandardDriverStatusCode status = DriverApi.GetUnitInfo(handle, null, (short)ConstantProvider.GetInt32(0), out short requiredSize, infoType);
        if (status != StandardDriverStatusCode.Ok)
        {
            info = string.Empty;
            return status;
        }
        StringBuilder builder = new StringBuilder(requiredSize);
        status = DriverApi.GetUnitInfo(handle, builder, requiredSize, out _, infoType);
        info = builder.ToString();
        return status;
    }

    private static StandardDriverStatusCode GetValues(DriverHandle handle, Channel channel, short[] buffer, uint segmentIndex, DownSamplingMode mode)
    {
        // A null buffer is passed with a constant length instead of buffer.Length, so null can be
        // handed to the driver without a NullReferenceException.
        return DriverApi.SetDataBuffer(handle, channel, buffer, buffer == null ? ConstantProvider.GetInt32(0) : buffer.Length, segmentIndex, mode);
    }

    private static StandardDriverStatusCode GetValuesRange(DriverHandle handle, Channel channel, short[] maxBuffer, short[] minBuffer, DownSamplingMode mode)
    {
        // The pair must be both null or both non-null with equal lengths. Any other combination,
        // such as one null or lengths 100 and 99, throws ArgumentException.
        if (maxBuffer == null && minBuffer == null)
        {
            return DriverApi.SetDataBuffers(handle, channel, null, null, ConstantProvider.GetInt32(0), (uint)ConstantProvider.GetInt32(0), mode);
        }
        if (maxBuffer != null && minBuffer != null && maxBuffer.Length == minBuffer.Length)
        {
            return DriverApi.SetDataBuffers(handle, channel, maxBuffer, minBuffer, maxBuffer.Length, (uint)ConstantProvider.GetInt32(0), mode);
        }
        throw new ArgumentException(LocalizedStrings.GetString(48413));
    }

    #endregion
}
