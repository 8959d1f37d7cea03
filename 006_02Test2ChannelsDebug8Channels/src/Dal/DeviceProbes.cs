using System;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using Velbebex.Common.Dal.Adc.Handles;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Drivers;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.DalDefinitions.Probes;

namespace Velbebex.Common.Dal.DeviceProbes
{
    /// <summary>
    /// Called by the ps4000a driver with the state of the probe on each channel.
    /// </summary>
    public delegate void ProbeInteractions(DriverHandle handle, StandardDriverStatusCode status, IntPtr probes, uint probeCount);

    /// <summary>
    /// Called when the user acts on an intelligent probe (button press).
    /// </summary>
    public delegate void ProbeUserActionCallback(DriverHandle handle, StandardDriverStatusCode status, IntPtr actions, uint actionCount);

    /// <summary>
    /// The state of the intelligent probe on one channel.
    /// </summary>
    public interface IDeviceProbeStatus
    {
        int Channel { get; }

        bool IsConnected { get; }

        bool IsEnabled { get; }

        VelbebexConnectProbe? ProbeName { get; }

        bool RequiresPower { get; }

        bool IsPowered { get; }

        StandardDriverStatusCode Status { get; }

        bool ProbeComponentErrorOccurred { get; }

        ChannelRange RangeCurrent { get; }
    }

    /// <summary>
    /// The probe state the driver reported for one channel.
    /// </summary>
    public sealed class DeviceProbeStatus : IDeviceProbeStatus, IEquatable<DeviceProbeStatus>
    {
        internal DeviceProbeStatus(UserProbeInteraction probe)
        {
            Channel = probe.Channel;
            IsConnected = probe.Connected != 0;
            IsEnabled = probe.Enabled != 0;
            // ProbeName is null when no probe is connected, so whatever the driver left in that
            // field is ignored.
            ProbeName = probe.Connected != 0 ? probe.ProbeName : (VelbebexConnectProbe?)null;
            RequiresPower = probe.RequiresPower != 0;
            IsPowered = probe.IsPowered != 0;
            Status = probe.Status;
            RangeCurrent = probe.RangeCurrent;
        }

        public int Channel { get; }

        public bool IsConnected { get; }

        public bool IsEnabled { get; }

        public VelbebexConnectProbe? ProbeName { get; }

        public bool RequiresPower { get; }

        public bool IsPowered { get; }

        public StandardDriverStatusCode Status { get; }

        /// <summary>
        /// A non-Ok status counts as a probe error only while a probe is connected.
        /// </summary>
        public bool ProbeComponentErrorOccurred => IsConnected && Status != StandardDriverStatusCode.Ok;

        public ChannelRange RangeCurrent { get; }

        /// <summary>
        /// IsEnabled is not compared; statuses differing only in it are equal.
        /// </summary>
        public bool Equals(DeviceProbeStatus other) =>
            other is not null && Channel == other.Channel && IsConnected == other.IsConnected && ProbeName == other.ProbeName
            && RequiresPower == other.RequiresPower && IsPowered == other.IsPowered && Status == other.Status
            && RangeCurrent == other.RangeCurrent;

        public override bool Equals(object obj) => Equals(obj as DeviceProbeStatus);

        /// <summary>
        /// Uses a subset of the compared fields, so equal statuses hash equally; a null ProbeName
        /// hashes as 0.
        /// </summary>
        public override int GetHashCode() => (Channel * 397) ^ (ProbeName.GetHashCode() * 31) ^ (IsConnected ? 1 : 0);

        public override string ToString() => $"Channel {Channel}: {(IsConnected ? ProbeName.ToString() : "no probe")}";
    }

    /// <summary>
    /// One channel's entry of the driver's probe interaction report.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UserProbeInteraction
    {
        /// <summary>
        /// Field order, types and Pack = 1 must match the driver's entry exactly; entries are read
        /// back to back using Marshal.SizeOf as the stride.
        /// </summary>
        public ushort Connected;
        public int Channel;
        public ushort Enabled;
        public VelbebexConnectProbe ProbeName;
        public byte RequiresPower;
        public byte IsPowered;
        public StandardDriverStatusCode Status;
        public ChannelRange ProbeOff;
        public ChannelRange RangeFirst;
        public ChannelRange RangeLast;
        public ChannelRange RangeCurrent;
        public ChannelCouplings CouplingFirst;
        public ChannelCouplings CouplingLast;
        public ChannelCouplings CouplingCurrent;
        public int FilterFlags;
        public int FilterCurrent;
        public int DefaultFilter;
    }

    /// <summary>
    /// The probe states of all channels after a change.
    /// </summary>
    public sealed class VelbebexConnectStatusUpdate
    {
        public VelbebexConnectStatusUpdate(IDeviceProbeStatus[] deviceProbes)
        {
            DeviceProbes = deviceProbes;
        }

        public IDeviceProbeStatus[] DeviceProbes { get; }
    }

    /// <summary>
    /// A device whose driver reports intelligent probes.
    /// </summary>
    public interface IProbeInteractionDevice
    {
        StandardDriverStatusCode SetProbeInteractionCallback(ProbeInteractions callback);

        StandardDriverStatusCode SetProbeUserActionCallback(ProbeUserActionCallback callback);

        Tuple<StandardDriverStatusCode, bool> ProbeRequiresCalibration(Definitions.Channel channel);

        StandardDriverStatusCode CalibrateProbe(Definitions.Channel channel);

        StandardDriverStatusCode RegisterProbeLedColour();

        StandardDriverStatusCode SetProbeLedDefaults(bool enabled);
    }

    /// <summary>
    /// Follows the intelligent probes of a device: registers for the driver's probe reports and
    /// publishes each as a <see cref="VelbebexConnectStatusUpdate"/> (a new subscriber gets the last one).
    /// </summary>
    public sealed class DeviceProbeModel : IDisposable
    {
        /// <summary>
        /// Buffer of one: a new subscriber gets only the latest update.
        /// </summary>
        private readonly ReplaySubject<VelbebexConnectStatusUpdate> probes = new ReplaySubject<VelbebexConnectStatusUpdate>(1);
        /// <summary>
        /// Keeps the delegate passed to the driver reachable for as long as this model lives.
        /// </summary>
        private readonly ProbeInteractions callback;
        private readonly int channelCount;
        private readonly object gate = new object();
        private bool disposed;

        public DeviceProbeModel(DeviceHandle handle, int channelCount, IConverter device, bool userActions)
        {
            Handle = handle;
            this.channelCount = channelCount;
            // Built even for devices without probe support; then its device is null and
            // CalibrateProbe returns InvalidInput.
            Calibrator = new ProbeCalibrator(device as IProbeInteractionDevice, channelCount);
            callback = OnProbeInteractions;
            if (device is IProbeInteractionDevice probeDevice)
            {
                probeDevice.SetProbeInteractionCallback(callback);
            }
        }

        public DeviceHandle Handle { get; }

        public IObservable<VelbebexConnectStatusUpdate> Probes => probes;

        public ProbeCalibrator Calibrator { get; }

        public void Dispose()
        {
            lock (gate)
            {
                if (disposed)
                    return;
                disposed = true;
                // Completes before disposing, inside the lock, so the callback cannot publish
                // after disposal.
                probes.OnCompleted();
                probes.Dispose();
            }
        }

        private void OnProbeInteractions(DriverHandle handle, StandardDriverStatusCode status, IntPtr report, uint probeCount)
        {
            // Failed or empty reports are dropped without publishing an update.
            if (status != StandardDriverStatusCode.Ok || report == IntPtr.Zero)
                return;

            int size = Marshal.SizeOf(typeof(UserProbeInteraction));
            // Capped at channelCount, e.g. a report of 8 probes on a 4-channel model keeps the
            // first 4.
            var states = new IDeviceProbeStatus[Math.Min((int)probeCount, channelCount)];
            for (int i = 0; i < states.Length; i++)
            {
                var probe = (UserProbeInteraction)Marshal.PtrToStructure(report + i * size, typeof(UserProbeInteraction));
                states[i] = new DeviceProbeStatus(probe);
            }
            // The report is decoded outside the lock; only publishing is guarded.
            lock (gate)
            {
                if (!disposed)
                    probes.OnNext(new VelbebexConnectStatusUpdate(states));
            }
        }
    }

    /// <summary>
    /// Calibrates the intelligent probe on a channel through the driver.
    /// </summary>
    public sealed class ProbeCalibrator
    {
        private readonly IProbeInteractionDevice device;
        private readonly int channelCount;

        internal ProbeCalibrator(IProbeInteractionDevice device, int channelCount)
        {
            this.device = device;
            this.channelCount = channelCount;
        }

        /// <summary>Calibrates the probe when it needs it (or always when forced).</summary>
        public CalibrationProcessResult CalibrateProbe(int channelIndex, bool force)
        {
            // Also returns InvalidInput when the device has no probe support.
            if (device is null || channelIndex < 0 || channelIndex >= channelCount)
                return CalibrationProcessResult.InvalidInput;

            var channel = (Definitions.Channel)channelIndex;
            Tuple<StandardDriverStatusCode, bool> required = device.ProbeRequiresCalibration(channel);
            // A failed requirement query returns CalibrationFailed even when forced.
            if (required.Item1 != StandardDriverStatusCode.Ok)
                return CalibrationProcessResult.CalibrationFailed;
            // With force, calibration runs even if the driver says it is not required.
            if (!required.Item2 && !force)
                return CalibrationProcessResult.CalibrationNotRequired;

            return device.CalibrateProbe(channel) == StandardDriverStatusCode.Ok
                ? CalibrationProcessResult.CalibrationSucceeded
                : CalibrationProcessResult.CalibrationFailed;
        }
    }
}
