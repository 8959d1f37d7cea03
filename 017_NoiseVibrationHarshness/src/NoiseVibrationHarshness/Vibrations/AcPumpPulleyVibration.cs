/*
 * Supplies the air conditioning compressor pulley value to the shared pulley vibration logic in
 * PulleyVibration, reading it from the vibration controller's engine pulley values, with the
 * display name and tag taken from localized resources.
 */
using NoiseVibrationHarshness.VehicleDetails;
using System;

namespace NoiseVibrationHarshness.Vibrations
{
    /// <summary>
    /// The model part representing the vibration of an engine driven air conditioning compressor.
    /// </summary>
    public class AcPumpPulleyVibration : PulleyVibration
    {
        public AcPumpPulleyVibration(VibrationController vibrationController)
            : base(vibrationController)
        { }

        #region PulleyCalculationBase overrides

        public override string DisplayName
        {
            get { return Properties.Resources.VibrationType_AirCompressorPump; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.ACPumpPully; }
        }

        public override double? PulleyValue
        {
            get {
                // Reading the controller once into a local keeps the null check and the later
                // lookup on the same reference.
                var controller = VibrationController;
                if (controller == null)
                    return null;

                // Only the controller is null-checked; Powertrain, Engine and PulleyValues are
                // dereferenced directly.
                return controller.Powertrain.Engine.PulleyValues.AirCompressor;
            }
        }

        public override string Tag
        {
            get { return Properties.Resources.AcPumpPulleyVibration_ACPumpPullyVibrationTypeShortName_AP; }
        }
        #endregion PulleyCalculationBase overrides

    }
}
