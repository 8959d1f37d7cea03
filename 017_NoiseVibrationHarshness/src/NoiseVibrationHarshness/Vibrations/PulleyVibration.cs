/*
 * Abstract base for vibrations that follow a belt-driven accessory pulley. Subclasses supply
 * PulleyValue, and the base combines it with the engine's crankshaft pulley value from the
 * controller's powertrain to scale engine speed into a frequency. CanCalculate guards Calculate,
 * which throws InvalidOperationException when the guard fails, so callers should check
 * CanCalculate first. The engine's pulley measurement type decides whether the crankshaft value
 * goes in the numerator or the denominator.
 */
using System;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Vibrations;

public abstract class PulleyVibration : Vibration
{
    private const string HelpPage = "5-1-nvh-ice.html#pulleys";

    public abstract double? PulleyValue { get; }

    /// <summary>
    /// The base order is fixed at ConstantProvider.GetFloat(0), and Calculate never reads Order;
    /// the result depends only on the pulley values.
    /// </summary>
    protected PulleyVibration(VibrationController vibrationController)
        : base(ConstantProvider.GetFloat(0), vibrationController)
    {
    }

    public override string ToolTipHeader
    {
        get
        {
            return NoiseVibrationHarshness.Properties.Resources.PulleyVibration_ToolTipHeader_Belt_Driven_Accessory_Speed_Related_Vibration;
        }
    }

    public override bool CanCalculate
    {
        get
        {
            // Three conditions must hold: a controller is present, the crankshaft value exceeds
            // ConstantProvider.GetDouble(1), and a non-null PulleyValue also exceeds it. If any
            // fails, the getter returns the result built from ConstantProvider.GetInt(0).
            if (this.VibrationController != null
                && this.VibrationController.Powertrain.Engine.PulleyValues.Crankshaft > ConstantProvider.GetDouble(1))
            {
                double? pulleyValue = this.PulleyValue;
                if (pulleyValue.HasValue)
                {
                    return pulleyValue.Value > ConstantProvider.GetDouble(1);
                }
            }
            return ConstantProvider.GetInt(0) != 0;
        }
    }

    protected override string ToolTipTextUndecorated
    {
        get
        {
            return NoiseVibrationHarshness.Properties.Resources.PulleyVibration_ToolTipTextUndecorated_Belt_driven_accessories_can_also_cause_engine_speed_related_vibrations___Belt_driven_accessory_speed_related_vibrations_can_be_isolated_by_removing_the_drive_belt_where_possible_;
        }
    }

    public static string GetGeneralBeltDrivenHelp()
    {
        return StringLookup.GetString(13892);
    }

    public override string GetHelpLink()
    {
        return StringLookup.GetString(13869);
    }

    public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
    {
        if (!this.CanCalculate)
        {
            throw new InvalidOperationException(StringLookup.GetString(12767));
        }
        double? pulleyValue = this.PulleyValue;
        if (pulleyValue.HasValue)
        {
            IPowertrain powertrain = this.VibrationController.Powertrain;
            double pulleyDiameterRatio = powertrain.Engine.PulleyValues.Crankshaft;
            double value = pulleyValue.Value;

            double num2;
            // For non-diameter measurements the crankshaft value is the divisor, so 3000 rpm with
            // PulleyValue 2 and crankshaft 1.5 gives 3000 × 2 / 1.5 = 4000. In the diameter branch
            // PulleyValue is the divisor, so the same inputs give 3000 × 1.5 / 2 = 2250.
            if (powertrain.Engine.PulleyValues.PulleyValuesMeasurementType != PulleyValuesMeasurementType.Diameter)
            {
                // A divisor equal to ConstantProvider.GetDouble(1) returns the GetDouble(14)
                // fallback before any division happens.
                if (pulleyDiameterRatio == ConstantProvider.GetDouble(1))
                {
                    return ConstantProvider.GetDouble(14);
                }

                num2 = engineRpm * value / pulleyDiameterRatio;
            }
            else
            {
                if (value == ConstantProvider.GetDouble(1))
                {
                    return ConstantProvider.GetDouble(14);
                }

                num2 = engineRpm * pulleyDiameterRatio / value;
            }
            // Only NaN is replaced by the fallback here, so an infinite quotient is returned
            // unchanged.
            if (!double.IsNaN(num2))
            {
                return num2;
            }
            return ConstantProvider.GetDouble(14);
        }

        return ConstantProvider.GetDouble(14);
    }
}
