using System;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Vibrations
{
    /// <summary>
    /// The model part representing the frequency of the front wheels at a certain cycle, calculated from vehicle speed, not gear ratios.
    /// </summary>
    public class FrontWheelVibration : WheelVibration
    {
        /// <summary>
        /// Creates a new instance of the this type.
        /// </summary>
        /// <param name="order">The wheel rotation order cycle per.</param>
        /// <param name="vibrationController">The controller rule.</param>
        public FrontWheelVibration(float order, VibrationController vibrationController) : base(order, vibrationController)
        {
        }

        /// <summary>
        /// Gets the descriptive name of the vibration.
        /// </summary>
        public override string DisplayName
        {
            get { return Properties.Resources.VibrationType_FrontWheel; }
        }

        /// <summary>
        /// The avibration type of the current values.
        /// </summary>
        public override VibrationType Type
        {
            get { return VibrationType.FrontWheelVibration; }
        }

        /// <summary>
        /// Returns true if the vibration can be calculated, false otherwise.
        /// </summary>
        public override bool CanCalculate
        {
            get
            {
                // Without a controller there is no tire data to compare, so the vibration is
                // treated as calculable.
                if (VibrationController == null)
                    return true;

                return VibrationController.FrontAndRearWheelsHaveSameCircumference;
            }
        }

        /// <summary>
        /// Gets a short descriptive name (tag) for the current vibration instance, for use in naming the calculated output channel.
        /// </summary>
        public override string Tag
        {
            get { return Properties.Resources.WheelVibration_FrontWheelVibrationTypeShortName_T + Order.ToString(); }
        }

        /// <summary>
        /// Estimates wheel frequency from engine RPM through the gear and final drive ratios.
        /// Neutral (gear 0) gives 0. A gear beyond the ratio list, or a result that is infinite or
        /// NaN, gives NaN. A negative gear throws.
        /// </summary>
        public static double CalculateFrontWheelFrequency(VibrationController controller, double rpm, int gear, float order)
        {
            if (gear < 0)
                throw new ArgumentException($"Gear must be greater or equal than 0 for vibration calculations. Got a negative gear value of {gear}.", nameof(gear));

            if (gear == 0)
                return 0;

            var ratios = controller.Powertrain.Transmission.GearRatios;

            // Gears are 1-based, so gear 3 needs at least three ratios.
            if (ratios.Count < gear)
                return double.NaN;

            var index = gear - 1;
            var ratio4 = controller.Powertrain.Transmission.FinalDriveRatio1to4;
            // A zero gear ratio gives 0 instead of dividing by zero. For example, 3000 rpm with
            // ratio 2, final drive 3.5 and order 1 gives 3000 / 7 ≈ 428.6.
            var freq = (ratios[index] == 0 ? 0 : rpm / (ratio4 * ratios[index])) * order;

            // A zero final drive ratio makes the division infinite, which is reported as NaN here.
            if (!double.IsNaN(freq) && !double.IsInfinity(freq))
                return freq;
            return double.NaN;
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
            double tireC, inputSpeedInMetersPerSecond;

            if (!CanCalculate)
                throw new InvalidOperationException("This object's internal state (properties of VehicleInfo and/or VibrationController values) are such that calculation without exception is not possible.");

            // The condition is written as not (>= 0) so that a NaN speed, as well as a negative
            // one, falls back to the gear-based estimate. Four-wheel drive gets NaN instead of
            // that estimate.
            if (!(roadSpeedInMph >= 0))
            {
                switch (VibrationController.Powertrain.Transmission.DriveType)
                {
                    case TransmissionDriveType.FourWheelDrive:
                        return double.NaN;
                    default:
                        return CalculateFrontWheelFrequency(VibrationController, engineRpm, gear, Order);
                }
            }
            tireC = VibrationController.Powertrain.FrontTire.Circumference;
            inputSpeedInMetersPerSecond = roadSpeedInMph * CoreConstants.MilesPerHourToMeterPerSecond; // MPH to m/s
            // Order times speed in m/s, divided by circumference and by 2π, then scaled by the
            // tire correction. For example, order 1 at 1 m/s with circumference 2 and correction 1
            // gives 1 / 2 / 6.283 ≈ 0.0796.
            return (Order * inputSpeedInMetersPerSecond) / tireC / (2 * Math.PI) * VibrationController.Powertrain.FrontTire.TireCorrection; // Hz.
        }
    }
}
