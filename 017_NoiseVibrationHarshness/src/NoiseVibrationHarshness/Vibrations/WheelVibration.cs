using System.Collections.ObjectModel;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Vibrations;

/// <summary>
///     Represents a wheel vibration that has a frequency dependent on the current vehicle speed and is therefore
///     calculated differently to an engine speed related vibration.
/// </summary>
/// <remarks>Constructs a new wheel vibration.</remarks>
/// <param name="order">The vibration order.</param>
/// <param name="vibrationController">The vibration controller containing this vibration.</param>
public class WheelVibration(float order, VibrationController vibrationController) : Vibration(order, vibrationController)
{
    private const string HelpPage = @"5-2-nvh-wheel.html";

    /// <inheritdoc />
    public override string DisplayName => Properties.Resources.VibrationType_Wheel;

    /// <inheritdoc />
    public override VibrationType Type => VibrationType.WheelVibration;

    /// <inheritdoc />
    public override bool CanCalculate => VibrationController?.FrontAndRearWheelsHaveSameCircumference ?? false;

    /// <inheritdoc />
    public override string ToolTipHeader
    {
        get
        {
            // Order is truncated to int, so an order of 1.5 gets the first-order header. Orders of
            // 0 or from 5 up get the generic header.
            return (int)Order switch
            {
                1 => Properties.Resources.WheelVibration_ToolTipHeader_First_Order_Tire_Speed_Related_Vibration,
                2 => Properties.Resources.WheelVibration_ToolTipHeader_Second_Order_Tire_Speed_Related_Vibration,
                3 => Properties.Resources.WheelVibration_ToolTipHeader_Third_Order_Tire_Speed_Related_Vibration,
                4 => Properties.Resources.WheelVibration_ToolTipHeader_Forth_Order_Tire_Speed_Related_Vibration,
                _ => Properties.Resources.WheelVibration_ToolTipHeader_Tire_Speed_Related_Vibration
            };
        }
    }

    /// <inheritdoc />
    public override string Tag => Properties.Resources.WheelVibration_WheelVibrationTypeShortName_T + Order;

    /// <inheritdoc />
    protected override string ToolTipTextUndecorated
    {
        get
        {
            // Unlike the header, order 4 gets the generic text here.
            return (int)Order switch
            {
                1 =>
                    Properties.Resources
                        .WheelVibration_ToolTipTextUndecorated_First_order_tire_speed_related_vibrations_cause_one_shake_or_disturbance_for_each_revolution_of_the_tire_,
                2 =>
                    Properties.Resources
                        .WheelVibration_ToolTipTextUndecorated_Second_order_tire_speed_related_vibrations_cause_two_shakes_or_disturbances_for_each_revolution_of_the_tire__These_vibrations_are_usually_caused_by_something_spinning_the_same_speed_as_the_tire_that_is_out_of_round_,
                3 =>
                    Properties.Resources
                        .WheelVibration_ToolTipTextUndecorated_Third_order_tire_speed_related_vibrations_cause_three_shakes_or_disturbances_for_each_revolution_of_the_tire__These_vibrations_are_usually_caused_by_something_spinning_the_same_speed_as_the_tire_that_is_out_of_round_,
                _ =>
                    Properties.Resources
                        .WheelVibration_ToolTipTextUndecorated_Tire_speed_related_vibrations_are_caused_by_a_component_rotating_the_same_speed_as_the_tires_that_is_out_of_round_or_out_of_balance_
            };
        }
    }

    /// <summary>
    ///     A static method that can be used to calculate the frequency of a
    ///     wheel vibration from a collection of cached wheel vibrations.
    /// </summary>
    /// <param name="controller">The vibration controller whose data to use.</param>
    /// <param name="rpm">The engine RPM at which the vibration occurs.</param>
    /// <param name="gear">The gear at which the vibration occurs.</param>
    /// <param name="order">The calculation order for the wheel vibration.</param>
    /// <returns>The wheel vibration frequency.</returns>
    public static double CalculateWheelFrequency(VibrationController controller, double rpm, int gear, float order)
    {
        // Gear 0 returns 1 without reading ratios. A gear beyond the listed ratios gives NaN, as
        // does a zero divisor (infinity is mapped to NaN).
        if (gear < 0)
        {
            throw new ArgumentException(
                $"Trying to calculate wheel vibration with negative gear '{gear}'. This should not be possible.",
                nameof(gear));
        }

        if (gear == 0)
        {
            return 1;
        }

        ObservableCollection<double>? gearRatios = controller.Powertrain.Transmission.GearRatios;

        if (gearRatios.Count < gear)
        {
            return double.NaN;
        }

        // Gear 1 is the first ratio.
        int gearIndex = gear - 1;

        double finalDrive = GetDrivenSideFinalDriveRatio(controller.Powertrain);

        // Example: 3000 rpm, final drive 4, gear ratio 1.5 give a wheel speed of 500; order 2 then
        // gives 1000.
        double wheelRatio = rpm / (finalDrive * gearRatios[gearIndex]);

        double wheelFrequency = wheelRatio * order;

        return double.IsNaN(wheelFrequency) || double.IsInfinity(wheelFrequency) ? double.NaN : wheelFrequency;
    }

    /// <inheritdoc />
    public override string GetHelpLink()
    {
        return HelpPage;
    }

    /// <inheritdoc />
    public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
    {
        // Below 1 mph the road speed is not used and the result comes from the engine rpm and gear
        // instead.
        if (roadSpeedInMph < 1)
        {
            return CalculateWheelFrequency(VibrationController!, engineRpm, gear, Order);
        }

        Tire drivenTire = GetDrivenTire(VibrationController!.Powertrain);

        // 63360 is inches per mile, so Circumference is taken in inches. Example: order 1, 60 mph,
        // 80 in, correction 1 give 60 × 63360 / 80 / 60 = 792 revolutions per minute.
        return Order * roadSpeedInMph * 63360 / drivenTire.Circumference / 60 * drivenTire.TireCorrection;
    }

    /// <summary>
    ///     Gets the vehicle transmission final drive ratio on the driven side.
    /// </summary>
    /// <param name="powertrain">The powertrain whose final drive to get.</param>
    /// <returns>The final drive ratio.</returns>
    private static double GetDrivenSideFinalDriveRatio(IPowertrain powertrain)
    {
        // the engine details keep where the engine sits, not how it spins: the axle next to it gets the
        // transmission's own final drive, the other axle the differential ratio
        if (powertrain.Engine.Position == VehicleDetails.EnginePosition.Front)
        {
            return powertrain.Transmission.DriveType.RearWheelsAreDriven()
                ? powertrain.Transmission.DifferentialRatio
                : powertrain.Transmission.FinalDriveRatio1to4;
        }

        return powertrain.Transmission.DriveType.FrontWheelsAreDriven()
            ? powertrain.Transmission.DifferentialRatio
            : powertrain.Transmission.FinalDriveRatio1to4;
    }

    /// <summary>
    ///     Gets the vehicle wheel data of the driven axle.
    /// </summary>
    /// <param name="powertrain">The powertrain whose driven tire to get.</param>
    /// <returns>The tire.</returns>
    private static Tire GetDrivenTire(IPowertrain powertrain)
    {
        // Uses the same axle choice as GetDrivenSideFinalDriveRatio, so the tire and the final
        // drive always belong to one axle.
        if (powertrain.Engine.Position == VehicleDetails.EnginePosition.Front)
        {
            return powertrain.Transmission.DriveType.RearWheelsAreDriven()
                ? powertrain.RearTire
                : powertrain.FrontTire;
        }

        return powertrain.Transmission.DriveType.FrontWheelsAreDriven()
            ? powertrain.FrontTire
            : powertrain.RearTire;
    }
}
