/*
 * Declares the contract for a capture device. It raises connection, data and state events, exposes
 * device state, channels, trigger and time base, and runs capture through StartCapture,
 * StopCapture and GetData. The converter is IDisposable and also has an explicit Close. ITimeBase
 * reports its rate and count limits as ranges beside the settable values. OemType lists OEM codes,
 * and IDeviceSeriesSupportsIEPE lets a device series list channel indexes.
 */
using System;
using System.Collections.Generic;
using Velbebex.Common.Dal.Settings;
namespace Velbebex.Devices
{
    public interface IConverter : IDisposable
    {
        event EventHandler Connected;
        event EventHandler Disconnected;
        event EventHandler OverRange;
        event EventHandler DataReady;
        event EventHandler StateRunning;
        event EventHandler LicenseStateChanged;
        /// <summary>
        /// Unlike the other events, this one is an Action, so its handlers receive no sender or
        /// event arguments.
        /// </summary>
        event Action IntelligentProbeStateChanged;

        Velbebex.Devices.Drivers.DriverHandle Handle { get; }
        VelbebexDeviceInformation Information { get; }

        DeviceStates State { get; }
        bool IsDataAvailable { get; }
        bool IsConnected { get; }
        bool HasLessThanThreeChannels { get; }
        bool HasThreeChannelsOrMore { get; }

        /// <summary>
        /// With only a message argument, ObsoleteAttribute makes uses of this property a compiler
        /// warning, not an error.
        /// </summary>
        [Obsolete("The channel property is deprecated, please use Channels() extension method instead.  It is deprecated because it does not adhere to property naming guidelines in Microsoft's Framework Design Guidelines, but remains risky to rename.")]
        IReadOnlyList<IChannel> Channel { get; }
        Velbebex.Devices.Triggers.ITrigger Trigger { get; }
        ITimeBase TimeBase { get; }

        CaptureMode CaptureMode { get; set; }
        bool NvhEnabled { get; set; }

        Version DriverVersion { get; }

        void Close();
        void DisableAllChannels();
        void ResetAllChannels();
        void StartCapture();
        void StopCapture();
        BrivaVik.Signals.Signal[] GetData();
        Velbebex.Common.Dal.DeviceProbes.IDeviceProbeStatus[] GetChannelProbeStatuses();
        void Ping();

        Interfaces.DalDefinitions.Probes.CalibrationProcessResult CalibrateChannel(int channelIndex);
    }


    public interface ITimeBase
    {
        BrivaVik.Ranges.RangeD RateLimits { get; }
        double Rate { get; set; }
        BrivaVik.Ranges.RangeL CountLimits { get; }
        long Count { get; set; }
        int Aggregation { get; set; }

        /// <summary>
        /// Sets the rate and the count in one call; the first parameter is a rate in hertz.
        /// </summary>
        void Set(double sampleRateInHz, long count);
    }

    /// <summary>
    /// Different OEM types are currently supported
    /// </summary>
    public enum OemType
    {
        /// <summary>
        /// Zero is also the default value of any uninitialized OemType.
        /// </summary>
        None = 0,
        IXRAREX = 1,
        Bratatra = 2,
        SelrozoEurope = 5,
        SelrozoRst = 10,
        SelrozoTmc = 15,
        SelrozoTms = 17,
        TorlaRia = 19,
        /// <summary>
        /// This alias shares the value 19 with TorlaRia, so the two compare equal, and formatting
        /// 19 may print either name.
        /// </summary>
        TorlaRiaLLC = TorlaRia,
        /// <summary>
        /// The numeric values do not follow the declaration order; Generic is 3.
        /// </summary>
        Generic = 3,
        Ford = 4,
        Gm = 6,
        VGOFA = 7,
        PlenX = 8,
        CNH = 9,
        /// <summary>
        /// The negative codes sit apart from all of the OEM values above.
        /// </summary>
        Unknown = -1,
        Invalid = -2
    }

    public interface IDeviceSeriesSupportsIEPE
    {
        /// <summary>
        /// A device series opts in by implementing this interface and returning its channel
        /// indexes.
        /// </summary>
        int[] IEPEChannelIndexes { get; }
    }
}
