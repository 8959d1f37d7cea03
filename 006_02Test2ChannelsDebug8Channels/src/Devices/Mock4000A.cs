/*
 * Acts as a device with no hardware behind it: it builds a fixed set of channels through the
 * PS4000A channel factory, reports fixed identity details and makes every capture or control call
 * do nothing. Its only side effect is the license-state event raised when the NVH flag is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BrivaVik.Signals;

namespace Velbebex.Devices
{
    public sealed class Mock4000A : BaseDevice, ITestConverter
    {
        private readonly int _variant;
        private DeviceStates _deviceState;
        private readonly IReadOnlyList<IChannel> _channel;
        private CaptureMode _captureMode;
        private bool _nvhEnabled;

        /// <summary>
        /// Builds one channel per index from 0 to noChannels - 1, each bound to this device; a zero
        /// or negative count leaves the list empty.
        /// </summary>
        public Mock4000A(int noChannels = 4, OemType variant = OemType.None)
        {
            _variant = (int)variant;
            List<IChannel> list = new List<IChannel>();
            for (int i = 0; i < noChannels; i++)
            {
                list.Add(PS4000A.CreateChannel(this, i, IntegerLookup.aaq(0)));
            }
            _channel = list;
            _state = (DeviceStates)IntegerLookup.aao(3);
        }

        /// <summary>
        /// A new information object is built on each read, and the variant number is formatted with
        /// the invariant culture so the text does not change with locale.
        /// </summary>
        public override VelbebexDeviceInformation Information => new VelbebexDeviceInformation("Mock4000A", "0x120F", _variant.ToString(StringLookup.aai(37068), CultureInfo.InvariantCulture), string.Empty, string.Empty, "V1.0.0.0");

        public override DeviceStates State
        {
            get => _deviceState;
            protected set => _deviceState = value;
        }

        /// <summary>
        /// Always false, which agrees with GetData returning no signals.
        /// </summary>
        public override bool IsDataAvailable => false;

        public override IReadOnlyList<IChannel> Channel => _channel;

        /// <summary>
        /// Callers must handle a null trigger and a null time base.
        /// </summary>
        public override Triggers.ITrigger Trigger => null;

        public override ITimeBase TimeBase => null;

        public override CaptureMode CaptureMode
        {
            get => _captureMode;
            set => _captureMode = value;
        }

        public override bool NvhEnabled
        {
            get => _nvhEnabled;
            set
            {
                // The event fires on every assignment, even when the value is unchanged.
                _nvhEnabled = value;
                OnLicenseStateChanged(this, EventArgs.Empty);
            }
        }

        public override Version DriverVersion => PS4000A.Version;

        public override void CloseUnit() { }

        public override void DisableAllChannels() { }

        public override void ResetAllChannels() { }

        public override void StartCapture() { }

        public override void StopCapture() { }

        /// <summary>
        /// Array.Empty gives a shared empty array, so no allocation happens per call.
        /// </summary>
        public override Signal[] GetData() => Array.Empty<Signal>();

        public override void Ping() { }
    }
}
