/*
 * Gives PulleyVibration the alternator pulley value, read through the vibration controller's
 * powertrain engine, plus the localized display name and short tag used for this vibration.
 */
using NoiseVibrationHarshness.VehicleDetails;
using System;

namespace NoiseVibrationHarshness.Vibrations
{
    /// <summary>
    /// The model part representing the vibration of an alternator.
    /// </summary>
    public class AlternatorPulleyVibration : PulleyVibration
    {
        public AlternatorPulleyVibration(VibrationController vibrationController)
            : base(vibrationController)
        { }

        #region PulleyCalculationBase overrides

        public override string DisplayName
        {
            get { return Properties.Resources.VibrationType_Alternator; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.AlternatorPully; }
        }

        public override double? PulleyValue
        {
            get {
                var controller = VibrationController;
                // With no controller there is no engine to read from, so PulleyValue is null
                // instead of a number.
                if (controller == null)
                    return null;

                // Powertrain, Engine and PulleyValues are assumed present once a controller
                // exists; none of them is checked.
                return controller.Powertrain.Engine.PulleyValues.Alternator;
            }
        }

        public override string Tag
        {
            get { return Properties.Resources.AlternatorPulleyVibration_AlternatorPullyVibrationTypeShortName_A; }
        }
        #endregion PulleyCalculationBase overrides
    }
}
