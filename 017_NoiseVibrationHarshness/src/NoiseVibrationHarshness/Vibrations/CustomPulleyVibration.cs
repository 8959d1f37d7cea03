using NoiseVibrationHarshness.VehicleDetails;
using System;
using System.Linq;

namespace NoiseVibrationHarshness.Vibrations
{
    /// <summary>
    /// The model part representing the vibration based on a custom pulley.
    /// </summary>
    public class CustomPulleyVibration : PulleyVibration
    {
        /// <summary>
        /// Creates a new instance of the this type.
        /// </summary>
        /// <param name="vibrationController">The controller rule.</param>
        public CustomPulleyVibration(VibrationController vibrationController, int customPulleyValueIndex)
            : base(vibrationController)
        {
            // The index is not range checked here. An index at or past the end of the custom
            // pulley list makes GetCustomPulley return null later.
            CustomPulleyValueIndex = customPulleyValueIndex;
        }

        #region PulleyCalculationBase overrides

        public override string DisplayName
        {
            get 
            {
                var pulley = GetCustomPulley();
                // We can only use the pulley's name if it has one
                if (pulley == null || pulley.Name.Trim().Length == 0)
                    return Properties.Resources.UnnamedCustomPulleyDefaultDisplayText;

                return pulley.Name;
            }
        }

        public override VibrationType Type
        {
            get { return VibrationType.CustomPulley; }
        }

        public override double? PulleyValue
        {
            get
            {
                var customPulley = GetCustomPulley();
                // With no matching custom pulley the value is unknown and is reported as null.
                if (customPulley == null)
                    return null;

                return customPulley.Value;
            }
        }

        public override string Tag
        {
            get
            {
                var pulley = GetCustomPulley();
                // A missing pulley or a blank short name falls back to the same default text that
                // DisplayName uses.
                if (pulley == null || pulley.ShortName.Trim().Length == 0)
                    return Properties.Resources.UnnamedCustomPulleyDefaultDisplayText;

                // Custom pulley vibrations will show their short name as the tag to ensure vibrations are unique
                return pulley.ShortName;
            }
        }

        #endregion PulleyCalculationBase overrides

        public int CustomPulleyValueIndex { get; private set; }
        /// <summary>
        /// Returns null when there is no controller, no custom pulley list, or the index is at or
        /// past the end of the list. Every override in this class turns that null into a fallback.
        /// </summary>
        private ReadOnlyCustomPulley GetCustomPulley()
        {
            var controller = VibrationController;
            var customPulleys = controller?.Powertrain.Engine.PulleyValues.CustomPulleys;
            if (customPulleys != null && CustomPulleyValueIndex < customPulleys.Count)
                return customPulleys[CustomPulleyValueIndex];

            return null;
        }
    }
}
