using System;

namespace NoiseVibrationHarshness.Vibrations
{
    /// <summary>
    /// The model part representing the custom vibration of a base vibration with a correction factor.
    /// </summary>
    public class CustomVibration : Vibration
    {
        #region Fields
        readonly string _shortName;
        readonly string _displayName;
        #endregion Fields

        /// <summary>
        /// Creates a new instance of the this type.
        /// </summary>
        /// <param name="vibrationController">The controller rule.</param>
        /// <param name="baseVibration">The base vibration type.  Can be null which triggers to use fixed frequency.</param>
        /// <param name="correctionFactor">The factor for correcting the baseVibrations's frequency.</param>
        /// <param name="displayName">The name displayed in the Signal Analysis GUI.</param>
        /// <param name="shortName">The name used internally in the Signal Analysis essentials.</param>
        /// <param name="indexPosition">An unique identifier.</param>
        /// <param name="fixedFrequency">A default frequency when baseVibration is null.</param>
        public CustomVibration(VibrationController vibrationController, Vibration baseVibration, double correctionFactor,
            string displayName, string shortName, int indexPosition, double fixedFrequency)
            : base(0, vibrationController)
        {
            // The order passed to the base is 0, because the frequency comes from BaseVibration or
            // FixedFrequency scaled by CorrectionFactor, not from an engine order.
            IndexPosition = indexPosition;
            BaseVibration = baseVibration;
            _displayName = displayName;
            _shortName = shortName;
            CorrectionFactor = correctionFactor;
            FixedFrequency = fixedFrequency;
            // The controller must not be null. It is notified only after every property is set, so
            // anything reacting to the change sees the finished vibration.
            vibrationController.OnChanged();
        }

        /// <summary>
        /// The vibration type on which we base our frequency calculation.
        /// </summary>
        public Vibration BaseVibration { get; set; }

        /// <summary>
        /// Gets the display name of the vibration.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        public override string ToolTipHeader
        {
            get
            {
                return DisplayName;
            }
        }

        /// <summary>   Gets the unique identifier.</summary>
        ///
        public override VibrationType Type
        {
            get
            {
                return VibrationType.CustomVibration;
            }
        }

        /// <summary>
        /// Returns true if the vibration can be calculated, false otherwise.
        /// </summary>
        public override bool CanCalculate
        {
            get
            {
                // A FixedFrequency of exactly 0 counts as no fixed frequency, so the result then
                // depends on the base vibration. With no base vibration it cannot calculate. Any
                // nonzero fixed frequency reports true.
                if (FixedFrequency == 0)
                    return BaseVibration?.CanCalculate == true;

                return true;
            }
        }

        /// <summary>
        /// A short descriptive name (tag) for the current vibration instance, for use in naming the calculated output channel.
        /// </summary>
        public override string Tag
        {
            get
            {
                return _shortName;
            }
        }

        /// <summary>
        /// The factor for correcting the base vibration's frequency.
        /// </summary>
        public double CorrectionFactor { get; set; }

        /// <summary>
        /// A default frequency when Base Vibration Type is null.
        /// </summary>
        public double FixedFrequency { get; set; }

        protected override string ToolTipTextUndecorated
        {
            get
            {
                // With no base vibration the fixed frequency is shown in the current culture. For
                // example, a fixed frequency of 30 with a factor of 2 shows "30 x 2".
                string baseVibrationDescription = BaseVibration != null ? BaseVibration.Tag : FixedFrequency.ToString(System.Globalization.CultureInfo.CurrentCulture);

                return $"{baseVibrationDescription} x {CorrectionFactor}";
            }
        }

        /// <summary>
        /// Returns the model frequency of the current vibration instance, if possible.
        /// Requires an instance of VehicleInfo to be set.
        /// </summary>
        /// <param name="engineRpm">Engine RPM.</param>
        /// <param name="roadSpeedInMph">Road speed in MPH.</param>
        /// <param name="gear">The current gear, assume 0 for neutral.</param>
        /// <returns>The frequency, else throws an exception.</returns>
        public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
        {
            // A base vibration always takes precedence, and FixedFrequency is used only when none
            // is set. The fixed value is also scaled by 60: 10 x 1.5 x 60 = 900.
            if (BaseVibration == null)
                return FixedFrequency * CorrectionFactor * 60;

            // The base result is scaled directly, so a NaN or an exception from the base vibration
            // passes through unchanged.
            return BaseVibration.Calculate(engineRpm, roadSpeedInMph, gear) * CorrectionFactor;
        }

        /// <summary>
        /// Gets the help URL to be used for the Help button in the GUI.
        /// </summary>
        public override string GetHelpLink()
        {
            return string.Empty;
        }

        /// <summary>
        /// Determines whether the specified vibration object equals the current vibration object.
        /// </summary>
        /// <param name="other">The other vibration object to compare.</param>
        /// <returns>
        ///   <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(Vibration other)
        {
            // Equality rests only on IndexPosition. Two custom vibrations with the same index are
            // equal even when their names, base or factor differ. A vibration of any other type is
            // never equal to one.
            if (other is CustomVibration customVibration)
                return IndexPosition == customVibration.IndexPosition;

            return false;
        }
    }
}
