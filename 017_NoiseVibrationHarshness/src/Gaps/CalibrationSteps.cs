namespace NoiseVibrationHarshness.AccelerometerCalibration
{
    public partial class CalibrationProcessor
    {
        /// <summary>The readings averaged at each step of the calibration.</summary>
        private const int ANALYZED_SAMPLES = 20;
    }

    /// <summary>
    /// The readings the calibration steps expect: at least this far from the reference at the lateral step, and
    /// this far from the lateral reading at the upright step (16-output interfaces and the others).
    /// </summary>
    internal static class CalibrationStepProcessor
    {
        public const double DesiredOutputL4 = 4;
        public const double DesiredOutputL16 = 16;
        public const double DesiredOutputL94 = 94;
    }
}
