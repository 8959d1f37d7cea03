// Stand-in for ProductConstants of the OEM's com.syrovex.hardware library (GM variant of the NVH plug-in), which
// is not to be had: the calibration values GmCalibrationCalculation reads, the same as the plug-in's own
// single-axis and three-axis sensor definitions (SensorInterface.GetHardCodedSensorData).
namespace com.syrovex.hardware
{
    public static class ProductConstants
    {
        /// <summary>The calibration value of a single-axis accelerometer on a one-output interface.</summary>
        public const double SingleAxisCalibrationValue = 3;

        /// <summary>The calibration value of the three-axis accelerometers on the TCAN 2.0 interface.</summary>
        public const double Tcan20CalibrationValueInPercent = 2;
    }
}
