using System;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Settings;
using Velbebex.Devices.Triggers;

namespace Velbebex.Devices;

// Members of PS4000 that its other files call and none of them holds.
public sealed partial class PS4000
{
    private readonly DeviceSettings Settings = new();

    /// <summary>Channel A, B, C of the unit (null when it has fewer channels).</summary>
    public PS4000Channel ChannelA => ChannelOrNull(0);

    public PS4000Channel ChannelB => ChannelOrNull(1);

    public PS4000Channel ChannelC => ChannelOrNull(2);

    private PS4000Channel ChannelOrNull(int index) => channels != null && index < channels.Length ? channels[index] : null;

    private static DeviceVariant ParseVariant(string variantInfo) => DeviceVariantExtensions.FromVariantInfo(variantInfo);

    /// <summary>
    /// The trigger of a ps4000 unit: source channel, direction, level and auto-trigger time.
    /// </summary>
    private sealed class DeviceTrigger : ITrigger
    {
        private readonly PS4000 device;
        private ITriggerSource source = new NoTriggerTriggerSource();
        private double value;

        public DeviceTrigger(PS4000 device)
        {
            this.device = device;
        }

        public TriggerThresholdDirection TriggerThresholdDirection { get; private set; } = TriggerThresholdDirection.Rising;

        public ITriggerSource Source
        {
            get => source;
            set => source = value;
        }

        public TriggerThresholdDirection Mode
        {
            set => TriggerThresholdDirection = value;
        }

        /// <summary>Trigger level (V), set on every channel within its range.</summary>
        public double Value
        {
            get => value;
            set
            {
                this.value = value;
                foreach (PS4000Channel channel in device.channels)
                {
                    channel.UpperThreshold = channel.Range.Limit(value);
                    channel.LowerThreshold = channel.Range.Limit(value);
                }
            }
        }

        /// <summary>Time (s) after which the unit triggers by itself; 0 waits for the trigger.</summary>
        public double AutoTrigger { get; set; }
    }

    /// <summary>
    /// Settings of the unit the channels read.
    /// </summary>
    private sealed class DeviceSettings
    {
        public DeviceProperties DeviceProperties { get; } = new();
    }

    /// <summary>
    /// Properties of the unit: the extra trigger hysteresis of each channel (V, none by default).
    /// </summary>
    private sealed class DeviceProperties
    {
        public ChannelValues HardwareTriggerThresholdHysteresisPercent { get; } = new(4);
    }

    private sealed class ChannelValues
    {
        private readonly double[] values;

        public ChannelValues(int channels)
        {
            values = new double[channels];
        }

        public double Find(int channel) => values[channel];
    }

    public sealed partial class PS4000TimeBase
    {
        /// <summary>Sets the sampling rate (S/s) and the number of samples together.</summary>
        public void Set(double sampleRateInHz, long count)
        {
            if (RateLimits.Excludes(sampleRateInHz))
                throw new ArgumentOutOfRangeException(nameof(sampleRateInHz));
            if (CountLimits.Excludes(count))
                throw new ArgumentOutOfRangeException(nameof(count));

            uint timebase = GetTimebaseIndex(sampleRateInHz);
            bool changed = GetRateCode() != timebase || this.count != count;
            SetRateCode(timebase);
            this.count = (uint)count;
            if (changed)
                NotifyChanged(this, EventArgs.Empty);
        }

        /// <summary>Sampling rate of a time base: n &lt; 4: fastest / (n + 1); else fastest / 8 / (n - 2).</summary>
        private double GetSampleRate(uint timebase)
        {
            double fastest = device.DeviceCapabilities.MaxSamplingRateBlock;
            return timebase >= 4 ? fastest / 8 / (timebase - 2) : fastest / (timebase + 1);
        }

        /// <summary>The time base whose sampling rate is nearest to the given one.</summary>
        private uint GetTimebaseIndex(double rate)
        {
            double fastest = device.DeviceCapabilities.MaxSamplingRateBlock;
            double slow = Math.Round(fastest / 8 / rate + 2);
            return slow >= 4 ? (uint)Math.Min(slow, uint.MaxValue) : (uint)Math.Max(0, Math.Min(3, Math.Round(fastest / rate - 1)));
        }

        private void NotifyChanged(object sender, EventArgs e)
        {
            lock (DriverLock)
                DriverApi.MemorySegments(device.Handle, 1, out _);
        }
    }
}
