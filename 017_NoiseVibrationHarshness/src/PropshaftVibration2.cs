/*
 * Propshaft-speed vibration whose frequency is a wheel frequency multiplied by the differential
 * ratio and by this vibration's order. The instance path gets the wheel frequency from a private
 * WheelVibration built with order ConstantProvider.GetFloat(0). The static
 * CalculatePropshaftFrequency instead calls WheelVibration.CalculateWheelFrequency with the
 * caller's order. Both paths pass the result to CalculatePropshaftOrder, which returns a fixed
 * constant unless the engine position and driven axle match the layouts CanCalculate accepts.
 * Tooltip header and text choose first-, second- or third-order wording from the integer part of
 * Order.
 */
using System;
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;

internal sealed class PropshaftVibration2 : Vibration
{
    private const string HelpPage = "5-3-nvh-drivetrain.html";

    /// <summary>
    /// Created once per instance and sharing this vibration's controller. Only its Calculate result
    /// is used, and that result is then scaled by this instance's Order.
    /// </summary>
    private readonly WheelVibration wheelVibration;

    public PropshaftVibration2(float order, VibrationController vibrationController)
        : base(order, vibrationController)
    {
        this.wheelVibration = new WheelVibration(ConstantProvider.GetFloat(0), vibrationController);
    }

    public override string DisplayName
    {
        get
        {
            return NoiseVibrationHarshness.Properties.Resources.VibrationType_Propshaft;
        }
    }

    public override VibrationType Type
    {
        get
        {
            return (VibrationType)ConstantProvider.GetInt(54);
        }
    }

    public override string ToolTipHeader
    {
        get
        {
            // Order is truncated to an int and offset by ConstantProvider.GetInt(1), so cases 0, 1
            // and 2 select the first-, second- and third-order headers. A fractional order uses
            // the case of its integer part, and every other value gets the general header.
            switch ((int)this.Order - ConstantProvider.GetInt(1))
            {
                case 0:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipHeader_First_order_propshaft_speed_related_vibration;
                case 1:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipHeader_Second_order_propshaft_speed_related_vibration;
                case 2:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipHeader_Third_order_propshaft_speed_related_vibration;
                default:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipHeader_Propshaft_Speed_Related_Vibrations;
            }
        }
    }

    public override bool CanCalculate
    {
        get
        {
            if (this.VibrationController == null)
            {
                return ConstantProvider.GetInt(0) != 0;
            }

            // A front engine requires driven rear wheels, and an engine in any other position
            // requires driven front wheels. CalculatePropshaftOrder applies the same layout test.
            if (this.VibrationController.Powertrain.Engine.Position == EnginePosition.Front
                && this.VibrationController.Powertrain.Transmission.DriveType.RearWheelsAreDriven())
            {
                return ConstantProvider.GetInt(1) != 0;
            }

            if (this.VibrationController.Powertrain.Engine.Position != EnginePosition.Front)
            {
                return this.VibrationController.Powertrain.Transmission.DriveType.FrontWheelsAreDriven();
            }
            return ConstantProvider.GetInt(0) != 0;
        }
    }

    public override string Tag => NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_PropshaftVibrationVibrationTypeShort_P + this.Order;

    protected override string ToolTipTextUndecorated
    {
        get
        {
            // Uses the same truncate-and-offset selection as ToolTipHeader, so the header and the
            // text always describe the same order.
            switch ((int)this.Order - ConstantProvider.GetInt(1))
            {
                case 0:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipTextUndecorated_First_order_propshaft_speed_related_vibrations_cause_one_shake_or_disturbance_for_each_revolution_of_the_propshaft___On_standard_4_wheel_drive_or_all_wheel_drive_vehicles__don_t_forget_that_the_front_propshaft_can_also_cause_this_same_type_of_vibration___Shift_the_vehicle_in_and_out_of_four_wheel_drive_in_an_attempt_to_verify_and_isolate_the_concern_;
                case 1:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipTextUndecorated_Second_order_propshaft_speed_related_vibrations_cause_two_shakes_or_disturbances_for_each_revolution_of_the_propshaft___On_standard_4_wheel_drive_or_all_wheel_drive_vehicles__don_t_forget_that_the_front_propshaft_can_also_cause_this_same_type_of_vibration___Shift_the_vehicle_in_and_out_of_four_wheel_drive_in_an_attempt_to_verify_and_isolate_the_concern_;
                case 2:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipTextUndecorated_Third_order_propshaft_speed_related_vibrations_cause_three_shakes_or_disturbances_for_each_revolution_of_the_propshaft__This_type_of_vibration_is_very_rare_and_will_not_be_present_on_vehicles_that_use_U_joints_exclusively___On_standard_all_wheel_drive_vehicles__don_t_forget_that_the_front_propshaft_can_also_cause_this_same_type_of_vibration___Shift_the_vehicle_in_and_out_of_four_wheel_drive_in_an_attempt_to_verify_and_isolate_the_concern_;
                default:
                    return NoiseVibrationHarshness.Properties.Resources.PropshaftVibration_ToolTipTextUndecorated_Propshaft_speed_related_vibrations_are_generally_caused_by_a_component_rotating_the_same_speed_as_the_propshaft_;
            }
        }
    }

    public static double CalculatePropshaftFrequency(VibrationController controller, double rpm, int gear, float order)
    {
        // This static variant needs no instance. The wheel frequency comes from
        // WheelVibration.CalculateWheelFrequency using the caller's order, and the product below
        // then multiplies by order again.
        var wheelFrequencyFromForces = WheelVibration.CalculateWheelFrequency(controller, rpm, gear, order);
        var num = (double)order * CalculatePropshaftOrder(
            wheelFrequencyFromForces,
            controller.Powertrain.Transmission.DifferentialRatio,
            controller.Powertrain.Engine.Position,
            controller.Powertrain.Transmission.DriveType);
        // Only NaN is replaced by the GetDouble(14) fallback; an infinite product is returned
        // unchanged.
        if (!double.IsNaN(num))
        {
            return num;
        }
        return ConstantProvider.GetDouble(14);
    }

    public override string GetHelpLink() => StringLookup.GetString(14029);

    public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
    {
        if (!this.CanCalculate)
        {
            throw new InvalidOperationException(StringLookup.GetString(13959));
        }
        // For example, a wheel frequency of 12, differential ratio 3.5 and Order 2 give 2 × (12 ×
        // 3.5) = 84, provided the layout qualifies and the ratio's magnitude is not below
        // GetDouble(16).
        var wheelFrequencyFromForces = this.wheelVibration.Calculate(engineRpm, roadSpeedInMph, gear);
        var result = this.Order * CalculatePropshaftOrder(
            wheelFrequencyFromForces,
            this.VibrationController.Powertrain.Transmission.DifferentialRatio,
            this.VibrationController.Powertrain.Engine.Position,
            this.VibrationController.Powertrain.Transmission.DriveType);
        if (!double.IsNaN(result))
        {
            return result;
        }
        return ConstantProvider.GetDouble(14);
    }

    private static double CalculatePropshaftOrder(double wheelFrequencyFromForces, double differentialRatio, EnginePosition enginePosition, TransmissionDriveType transmissionDriveType)
    {
        // This condition is the negation of CanCalculate's layout test. It returns GetDouble(1)
        // when neither "front engine with rear wheels driven" nor "non-front engine with front
        // wheels driven" holds.
        if ((enginePosition != EnginePosition.Front || !transmissionDriveType.RearWheelsAreDriven())
            && (enginePosition == EnginePosition.Front || !transmissionDriveType.FrontWheelsAreDriven()))
        {
            return ConstantProvider.GetDouble(1);
        }

        // A differential ratio whose magnitude is below ConstantProvider.GetDouble(16) returns the
        // GetDouble(14) fallback instead of a product.
        if (Math.Abs(differentialRatio) < ConstantProvider.GetDouble(16))
        {
            return ConstantProvider.GetDouble(14);
        }

        return wheelFrequencyFromForces * differentialRatio;
    }
}
