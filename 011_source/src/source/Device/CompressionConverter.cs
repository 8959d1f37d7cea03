namespace CylinderCompression.Device
{
    using Velbebex.Devices;

    using BrivaVik.Signals;

    /// <summary>
    /// Converter to hide the low level details around the Converter hardware.
    /// </summary>
    public class CompressionConverter
    {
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

        public ITimeBase TimeBase
        {
            get
            {
                return this.converter.TimeBase;
            }
        }

        public void Stop()
        {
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
