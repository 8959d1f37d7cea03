/*
 * Picks the calibration value for a sensor input. An interface with exactly one hardware output
 * and a sensor input that is not three-axis gets the single-axis value, and every other
 * combination gets the Tcan20 percentage value.
 */
using com.syrovex.hardware;
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    public class GmCalibrationCalculation : ICalibrationCalculation
    {
        public double GetCalibrationValue(IInterface @interface, ISensorInput sensorInput)
        {
            if (@interface.HardwareOutputCount == 1 && !sensorInput.ThreeAxis)
                return ProductConstants.SingleAxisCalibrationValue;

            return ProductConstants.Tcan20CalibrationValueInPercent;
        }
    }
}
