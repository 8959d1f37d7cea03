/*
 * Wraps a converter device so callers can check whether one is attached, set up and start a
 * two-channel streaming capture, stop it and read back the captured signals. Start sets up the
 * capture that Stop ends and GetData reads from. Apart from HasDevice, only Stop checks for a
 * missing converter; TimeBase, Start and GetData use it directly.
 */
namespace CylinderCompression.Device
{
    using MelnoZa.Common;
    using Velbebex.Common.DalDefinitions;
    using Velbebex.Devices;
    using Velbebex.Devices.Triggers;

    using BrivaVik.Ranges;
    using BrivaVik.Signals;

    /// <summary>
    /// Converter to hide the low level details around the Converter hardware.
    /// </summary>
    public class CompressionConverter
    {
        /// <summary>
        /// May be null, as passed to the constructor; HasDevice reports that case.
        /// </summary>
        private IConverter converter;

        public CompressionConverter(IConverter converter)
        {
            this.converter = converter;
        }

        public bool HasDevice
        {
            get
            {
                return this.converter != null;
            }
        }

        /// <summary>
        /// Throws NullReferenceException when no converter was supplied, so check HasDevice first.
        /// </summary>
        public ITimeBase TimeBase
        {
            get
            {
                return this.converter.TimeBase;
            }
        }

        /// <summary>
        /// Starts streaming the battery voltage on channel A and the pressure sensor on channel B,
        /// untriggered, a thousand samples a second.
        /// </summary>
        public void Start()
        {
            // Capture is stopped and every channel disabled before reconfiguring, so only the two
            // channels enabled below take part in the new capture.
            this.converter.StopCapture();
            this.converter.DisableAllChannels();
            var channels = this.converter.Channels();
            channels[0].SetInputRangeAndCoupling(new RangeD(-20.0, 20.0), ChannelCouplings.Dc);
            channels[0].Enable();
            channels[1].SetInputRangeAndCoupling(new RangeD(-2.0, 2.0), ChannelCouplings.Dc);
            channels[1].Enable();
            this.converter.CaptureMode = CaptureMode.Streaming;
            this.converter.TimeBase.Set(1000.0, 1000);
            this.converter.Trigger.Source = new NoTriggerTriggerSource();
            this.converter.StartCapture();
        }

        public void Stop()
        {
            // Without a device, calling Stop does nothing.
            if (this.converter == null)
            {
                return;
            }

            this.converter.StopCapture();
        }

        public Signal[] GetData()
        {
            return this.converter.GetData();
        }
    }
}
