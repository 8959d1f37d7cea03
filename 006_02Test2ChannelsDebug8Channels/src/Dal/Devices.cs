using System;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Devices
{
    /// <summary>
    /// States of a device. Several names stand for one state.
    /// </summary>
    public enum DeviceStates
    {
        /// <summary>Not open (never opened, not found, open failed, or closed).</summary>
        Closed = 0,
        Error = Closed,
        Faulty = Closed,
        ConverterNotFound = Closed,

        /// <summary>Being opened.</summary>
        Opening = 1,
        Busy = Opening,

        /// <summary>Open and ready: no capture running.</summary>
        Open = 2,
        Ready = Open,
        Success = Open,
        DeviceReady = Open,
        Idle = Open,
        Connected = Open,
        PingSucceeded = Open,
        Triggered = Open,
        Capturing = Open,    // the last capture has stopped: its data can be read

        /// <summary>A capture is running.</summary>
        Running = 3,
        DeviceRunning = Running,
        Streaming = Running,
        Blocksampling = Running,
        Rapidsampling = Running,

        /// <summary>The unit stopped answering or was unplugged.</summary>
        Disconnected = 4,
        DeviceDisconnected = Disconnected,
        ConverterDisconnected = Disconnected,
        Offline = Disconnected,

        /// <summary>The unit needs newer firmware.</summary>
        FirmwareUpgrade = 5,
    }

    /// <summary>
    /// How a device captures.
    /// </summary>
    public enum CaptureMode
    {
        /// <summary>One block of samples into the unit's memory, read when complete.</summary>
        Block = 0,
        OnePass = Block,
        Single = Block,
        Auto = Block,

        /// <summary>Samples handed over continuously while the capture runs.</summary>
        Streaming = 1,
        Normal = Streaming,
    }

    /// <summary>
    /// An asynchronous open of a device in progress.
    /// </summary>
    public interface IAsyncOpenResult : IAsyncResult, IDisposable
    {
        /// <summary>Raised when <see cref="Progress"/> changes and when the open completes.</summary>
        event EventHandler ProgressChanged;

        /// <summary>Progress of the open, 0 to 100.</summary>
        int Progress { get; }
    }

    /// <summary>
    /// A device driven by a native scope driver.
    /// </summary>
    public interface IDeviceDriver : IConverter
    {
    }

    /// <summary>
    /// A device that checks the status codes its driver returns.
    /// </summary>
    public interface IVelbebexDevice : IConverter
    {
        /// <summary>Turns a failing status into the matching exception; returns the status otherwise.</summary>
        StandardDriverStatusCode CheckDriverStatus(StandardDriverStatusCode error);
    }

    /// <summary>
    /// A device without hardware (tests, replay of saved data).
    /// </summary>
    public interface ITestConverter : IConverter
    {
    }

    /// <summary>
    /// How a ps4000a unit delivers data.
    /// </summary>
    public enum PS4000ADataMode
    {
        Raw = 0,
        Aggregated = 1,
    }
}

namespace Velbebex.Devices.Triggers
{
    /// <summary>
    /// Trigger source that means the unit's external trigger input.
    /// </summary>
    public class ExternalTrigger : ITriggerSource
    {
        public string Name => "External";
    }
}
