/*
 * Catch-all vibration with no vehicle data requirements. CanCalculate does not consult the
 * controller, and Calculate uses only engine speed and Order, ignoring road speed and gear. Its
 * header and display name come from the same resource string.
 */
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;

internal sealed class UnknownVibration : Vibration
{
    private const string HelpPage = "5-4-nvh-other.html";

    public UnknownVibration(float order, VibrationController vibrationController)
        : base(order, vibrationController)
    {
    }

    public override string DisplayName
    {
        get
        {
            return NoiseVibrationHarshness.Properties.Resources.VibrationType_Unknown;
        }
    }

    public override string ToolTipHeader => NoiseVibrationHarshness.Properties.Resources.VibrationType_Unknown;

    public override VibrationType Type => (VibrationType)ConstantProvider.GetInt(44);

    public override bool CanCalculate
    {
        get
        {
            return ConstantProvider.GetInt(1) != 0;
        }
    }

    public override string Tag
    {
        get
        {
            // The tag is the short name followed by Order plus ConstantProvider.GetFloat(0),
            // formatted through string interpolation.
            return $"{NoiseVibrationHarshness.Properties.Resources.UnknownVibration_UnkownVibrationShortName_U}{this.Order + ConstantProvider.GetFloat(0)}";
        }
    }

    protected override string ToolTipTextUndecorated
    {
        get
        {
            return NoiseVibrationHarshness.Properties.Resources.UnknownVibration_ToolTipTextUndecorated;
        }
    }

    public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
    {
        // The result is engineRpm × GetDouble(13) / Order. For example, 3000 rpm with Order 2
        // gives 1500 × GetDouble(13). Only NaN is filtered, so an infinite quotient is returned
        // unchanged.
        double result = engineRpm * ConstantProvider.GetDouble(13) / (double)this.Order;
        if (!double.IsNaN(result))
        {
            return result;
        }
        return ConstantProvider.GetDouble(14);
    }

    public override string GetHelpLink() => StringLookup.GetString(14046);
}
