/*
 * Holds a device's sample interval and capture mode together with an ordered list of channel
 * settings. AddChannel appends each channel as active, and GetActiveChannelIndexes reads their
 * indexes back in insertion order.
 */
using System.Collections.Generic;
using System.Linq;

using MelnoZa.Common;

using JetBrains.Annotations;

using Velbebex.Devices;
using Velbebex.Numerics;

namespace NoiseVibrationHarshness.DeviceConfig
{
    [PublicAPI]
    public class DeviceSetUpParameters
    {
        private readonly List<ChannelSetUpParameters> Channels = [];

        /// <summary>
        /// Internal, so only code in this assembly can create instances.
        /// </summary>
        internal DeviceSetUpParameters(int sampleInterval, CaptureMode captureMode)
        {
            SampleInterval = sampleInterval;
            CaptureMode = captureMode;
        }

        public int SampleInterval { get; }

        public CaptureMode CaptureMode { get; }

        /// <summary>
        /// Returns the live list rather than a copy, so enumerating it reflects any channels added
        /// later.
        /// </summary>
        public IEnumerable<ChannelSetUpParameters> ChannelSetUpParameters { get { return Channels; } }

        public void AddChannel(NumericRange<double> range, ScopeChannelIndex channelIndex, bool currentSource, bool isRpm)
        {
            // Active is always true here, and no check stops the same channel index from being
            // added twice.
            var newChannel = new ChannelSetUpParameters(channelIndex, range, Active: true, currentSource)
            {
                RpmChannel = isRpm
            };
            Channels.Add(newChannel);
        }

        public ScopeChannelIndex[] GetActiveChannelIndexes()
        {
            // Because AddChannel always marks channels active, this yields every stored index in
            // the order added, including any duplicates.
            var active = Channels.Select(a => a.ChannelIndex);
            return active.ToArray();
        }
    }
}
