/*
 * Scale turns a placement value into the unit the config asks for, on top of WeightPlacementBase
 * and its shared Config. With degrees, the value passes through, negated when numbering runs
 * counter-clockwise. Otherwise the angle becomes a fraction of one turn, mirrored for
 * counter-clockwise numbering, and is multiplied by Config.Circumference to give a distance along
 * the shaft. The two colours give derived placement classes a fixed marking for calibration and
 * trial weights.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.WeightPlacement
{
    public class FreePlacementBase
        : WeightPlacementBase
    {
        private readonly Color _calibrationWeightColor = Color.LightGreen;
        private readonly Color _trialWeightColor = Color.Red;

        public FreePlacementBase(IBalanceConfig config) : base(config)
        {
        }

		#region Properties

		#region Protected Properties

        protected Color CalibrationWeightColor => _calibrationWeightColor; 
        protected Color TrialWeightColor => _trialWeightColor;

        #endregion
		#endregion

		#region Methods

        #region Protected Methods

        // This needs to take into account rotation direction
        protected double Scale(double value)
        {
            // Lets start with mm as this here seems to make more sense
            if (Config.AngleUnit == ImbalanceAngleUnit.Degrees)
            {
                // Only the counter-clockwise direction flips the sign; any other numbering
                // direction keeps the value as it is.
                if (Config.NumberingDirection != NumberingDirection.CounterClockwise)
                    return value;
                
                return -value;
            }

            // Start with degrees
            double tempValue = Velbebex.Automotive.DSP.ProcessingFunctions.DegreeToRadian(value)
                               / (2.0 * Math.PI);

            // Zero is not mirrored, so 0 stays 0 and does not become a full turn. Example: 90
            // gives 0.25, which counter-clockwise becomes 0.75; with a circumference of 400 the
            // result is 300.
            if (tempValue != 0.0 && Config.NumberingDirection == NumberingDirection.CounterClockwise)
                tempValue = 1.0 - tempValue;

            return tempValue * Config.Circumference;
        }

        #endregion
		#endregion
    }
}
