/*
 * Rear-wheel vibration with two ways to get its frequency. At or above a road-speed threshold, it
 * uses road speed and the rear tire's circumference and correction. Below the threshold, on a
 * drive type other than front-wheel drive, it uses engine speed through the selected gear ratio
 * and the differential ratio. CanCalculate turns the controller's same-circumference flag into 1
 * or 0 and compares it with ConstantProvider.GetInt(0).
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace NoiseVibrationHarshness.Vibrations;

public class RearWheelVibration : WheelVibration
{
    public RearWheelVibration(float order, VibrationController vibrationController)
        : base(order, vibrationController)
    {
    }

    public override string DisplayName
    {
        get
        {
            return NoiseVibrationHarshness.Properties.Resources.VibrationType_RearWheel;
        }
    }

    public override VibrationType Type
    {
        get
        {
            return (VibrationType)ConstantProvider.GetInt(12);
        }
    }

    public override bool CanCalculate
    {
        get
        {
            if (this.VibrationController != null)
            {
                return (this.VibrationController.FrontAndRearWheelsHaveSameCircumference ? 1 : 0) == ConstantProvider.GetInt(0);
            }
            return ConstantProvider.GetInt(0) != 0;
        }
    }

    public override string Tag => NoiseVibrationHarshness.Properties.Resources.WheelVibration_RearWheelVibrationTypeShortName_T + this.Order;

    public static double CalculateRearWheelFrequency(VibrationController controller, double rpm, int gear, float order)
    {
        // The gear must not be below ConstantProvider.GetInt(0), otherwise ArgumentException is
        // thrown. Gear 0 returns GetDouble(1) without reading any ratios, and a gear number larger
        // than the ratio count returns the GetDouble(14) fallback.
        if (gear < ConstantProvider.GetInt(0))
        {
            throw new ArgumentException(StringLookup.GetString(13358) + gear + StringLookup.GetString(13340), StringLookup.GetString(13320));
        }
        if (gear == 0)
        {
            return ConstantProvider.GetDouble(1);
        }

        ObservableCollection<double> gearRatios = controller.Powertrain.Transmission.GearRatios;
        if (gearRatios.Count < gear)
        {
            return ConstantProvider.GetDouble(14);
        }

        // Gear numbers are turned into list indexes by subtracting ConstantProvider.GetInt(1).
        int index = gear - ConstantProvider.GetInt(1);
        double differentialRatio = controller.Powertrain.Transmission.DifferentialRatio;
        // When the gear ratio isn't equal to GetDouble(1), the frequency is rpm / (differential ×
        // ratio) × order. For example, 3000 rpm, differential 3.5, ratio 1.2 and order 1 give 3000
        // / 4.2 ≈ 714.3.
        double num = (gearRatios[index] == ConstantProvider.GetDouble(1) ? ConstantProvider.GetDouble(1) : rpm / (differentialRatio * gearRatios[index])) * (double)order;
        // Unlike the pulley calculation, both NaN and infinity are mapped to the fallback here.
        if (!double.IsNaN(num) && !double.IsInfinity(num))
        {
            return num;
        }
        return ConstantProvider.GetDouble(14);
    }

    public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
    {
        if (!this.CanCalculate)
        {
            throw new InvalidOperationException(StringLookup.GetString(13325));
        }
        // The road-speed path is Order × mph × GetDouble(15) / circumference / GetDouble(13) ×
        // TireCorrection, and it reads only the rear tire's data.
        if (roadSpeedInMph >= ConstantProvider.GetDouble(1))
        {
            double circumference = this.VibrationController.Powertrain.RearTire.Circumference;
            return this.Order * roadSpeedInMph * ConstantProvider.GetDouble(15) / circumference / ConstantProvider.GetDouble(13) * this.VibrationController.Powertrain.RearTire.TireCorrection;
        }

        // Front-wheel-drive layouts below the speed threshold return the fallback rather than a
        // gear-based value.
        if (this.VibrationController.Powertrain.Transmission.DriveType != TransmissionDriveType.FrontWheelDrive)
        {
            return CalculateRearWheelFrequency(this.VibrationController, engineRpm, gear, this.Order);
        }
        return ConstantProvider.GetDouble(14);
    }
}
