/*
 * Gives the tach input range for the attached converter: -5.0 to 5.0 for a PS4000 and 0.0 to 5.0
 * for any other converter.
 */
using Velbebex.Devices;
using Velbebex.Numerics;

namespace NoiseVibrationHarshness.Settings
{
    public class TachInputChannel
    {
        private IConverter converter;

        public TachInputChannel(IConverter converter)
        {
            this.converter = converter;
        }

        public NumericRange<double> InputRange
        {
            get
            {
                // This is a type test only, so a null converter fails it and gets 0.0 to 5.0; a
                // new range object is built on each access.
                if (converter is PS4000)
                {
                    return new NumericRange<double>(-5.0, 5.0);
                }
                else
                {
                    return new NumericRange<double>(0.0, 5.0);
                }
            }
        }
    }
}
