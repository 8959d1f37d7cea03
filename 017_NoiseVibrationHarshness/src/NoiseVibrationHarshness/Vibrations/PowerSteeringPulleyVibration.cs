/*
 * Feeds the power steering pump pulley value from the controller's engine pulley values into the
 * PulleyVibration base, and names the vibration with a localized display name and short tag.
 */
using NoiseVibrationHarshness.VehicleDetails;
using System;

namespace NoiseVibrationHarshness.Vibrations
{
    /// <summary>
    /// The model part representing the vibration of a power steering pump.
    /// </summary>
    public class PowerSteeringPulleyVibration : PulleyVibration
    {
        public PowerSteeringPulleyVibration(VibrationController vibrationController)
            : base(vibrationController)
        { }

        #region PulleyCalculationBase overrides

        public override string DisplayName
        {
            get { return Properties.Resources.VibrationType_Power_Steering_Pump; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.PowerSteeringPump; }
        }

        public override double? PulleyValue
        {
            get {
                // The controller is read into a local once so the null test and the lookup below
                // use the same instance.
                var controller = VibrationController;
                // A missing controller gives a null PulleyValue instead of an exception.
                if (controller == null)
                    return null;

                // Past the null check, Powertrain, Engine and PulleyValues are used without
                // further checks.
                return controller.Powertrain.Engine.PulleyValues.PowerSteering;
            }
        }

        public override string Tag
        {
            get { return Properties.Resources.PowerSteeringPulleyVibration_PowerSteeringPumpVibrationTypeShortName_PS; }
        }
        #endregion PulleyCalculationBase overrides
    }
}
