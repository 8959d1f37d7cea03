using System.Collections.Immutable;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes
{
    public class AxesCreator
    {
        private NvhBoxMode nvhMode;
        private IConverter converter;

        public AxesCreator(NvhBoxMode nvhMode, IConverter converter)
        {
            this.nvhMode = nvhMode;
            this.converter = converter;
        }
    }
}
