using System;
using System.Linq;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Vibrations.EngineSpeed;
using Properties = NoiseVibrationHarshness.Properties;

/// <summary>
/// The model part representing an engine speed harmonic vibration, calculated as a multiple of engine speed.
/// </summary>
internal sealed class EngineOrderVibration : Vibration
{
    private const string _helpUrl = "5-1-nvh-ice.html";

    /// <summary>
    /// Creates a new instance of the this type.
    /// </summary>
    /// <param name="order">The engine order cycle per.</param>
    /// <param name="vibrationController">The controller rule.</param>
    public EngineOrderVibration(float order, VibrationController vibrationController) : base(order, vibrationController)
    {
    }

    #region IVibration Members

    /// <summary>
    /// Gets the display name of the vibration.
    /// </summary>
    public override string DisplayName
    {
        get
        {
            return Properties.Resources.VibrationType_Engine;
        }
    }

    /// <summary>
    /// Parsed once for the whole type, then used for orders that have no dedicated header text.
    /// </summary>
    private static readonly System.Text.CompositeFormat ToolTipHeaderFormat = System.Text.CompositeFormat.Parse(Properties.Resources.EngineSpeedVibration_ToolTipHeader_X_order_Engine_Vibration);
    public override string ToolTipHeader
    {
        get 
        {
            string engineOrder;
            // The order is doubled before the switch, so orders 1 to 6 land on 2, 4 ... 12 and get
            // a named header. A half order such as 1.5 becomes 3 and, like order 7, falls to the
            // formatted default.
            switch ((int)(Order * 2))
            {
                case 2:
                    engineOrder = Properties.Resources.EngineSpeedVibration_ToolTipHeader_First_order_Engine_Vibration;
                    break;
                case 4:
                    engineOrder = Properties.Resources.EngineSpeedVibration_ToolTipHeader_Second_order_Engine_Vibration;
                    break;
                case 6:
                    engineOrder = Properties.Resources.EngineSpeedVibration_ToolTipHeader_Third_order_Engine_Vibration;
                    break;
                case 8:
                    engineOrder = Properties.Resources.EngineSpeedVibration_ToolTipHeader_Fourth_order_Engine_Vibration;
                    break;
                case 10:
                    engineOrder = Properties.Resources.EngineSpeedVibration_ToolTipHeader_Fith_order_Engine_Vibration;
                    break;
                case 12:
                    engineOrder = Properties.Resources.EngineSpeedVibration_ToolTipHeader_Sixth_order_Engine_Vibration;
                    break;
                default:
                    engineOrder = string.Format(System.Globalization.CultureInfo.CurrentCulture, ToolTipHeaderFormat, Order);
                    break;
            }

            return engineOrder;
        }
    }

    /// <summary>   Gets the unique identifier.</summary>
    ///
    /// <value> The type.</value>
    ///
    public override VibrationType Type
    {
        get
        {
            return VibrationType.EngineSpeed;
        }
    }

    /// <summary>
    /// Returns true if the vibration can be calculated, false otherwise.
    /// </summary>
    public override bool CanCalculate
    {
        get
        {
            // Without a controller there is no cylinder count to limit against, so every order is
            // treated as calculable.
            if (VibrationController == null)
                return true;

            // Twice the order, truncated, must not exceed the cylinder count. With 4 cylinders,
            // order 2 passes (4 <= 4) and order 2.5 fails (5 > 4).
            return (int)Math.Truncate(Order * 2) <= VibrationController.Powertrain.Engine.CylinderCount;
        }
    }

    /// <summary>
    /// A short descriptive name (tag) for the current vibration instance, for use in naming the calculated output channel.
    /// </summary>
    public override string Tag
    {
        // Order.ToString() uses the current culture, so the decimal separator in this tag and the
        // output channel name follows the user's locale.
        get { return Properties.Resources.EngineSpeedVibration_EngineSpeedVibrationTypeShortName_E + Order.ToString(); }
    }

    protected override string ToolTipTextUndecorated
    {
        get
        {
            // Find out if we have data on the engine
            DatabaseEngine foundEngine = null;
            if (VibrationController != null)
            {
                // The matching database engine must agree on both configuration and cylinder
                // count. If several match, the first one found wins.
                foundEngine = EngineManager.Current.Engines.Values.FirstOrDefault(
                                                                 e =>
                                                                 e.EngineConfiguration ==
                                                                 VibrationController.Powertrain.Engine.
                                                                     Configuration &&
                                                                 e.CylinderCount ==
                                                                 VibrationController.Powertrain.Engine.
                                                                     CylinderCount);
            }


            // Without a controller or a matching database engine, the generic engine-speed
            // description is returned instead.
            if(foundEngine != null)
                return foundEngine.GetVibrationForOrder(Order);

            return Properties.Resources.EngineSpeedVibration_EngineSpeedDefault_An_engine_speed_related_vibration_would_usually_always_occur_at_the_same_engine_RPM_speed_regardless_of_vehicle_speed__This_type_of_vibration_can_usually_be_detected_with_the_vehicle_stopped__although_sometimes_it_may_only_show_up_under_a_load__;
        }
    }

    /// <summary>
    /// Returns the model frequency of the current vibration instance, if possible.
    /// Not depend on an instance of VehicleInfo to be set.
    /// </summary>
    /// <param name="engineRpm">Engine RPM.</param>
    /// <param name="roadSpeedInMph">Road speed in MPH.</param>
    /// <param name="gear">The current gear, assume 0 for neutral.</param>
    /// <returns>The frequency, else throws an exception.</returns>
    public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
    {
        // The cylinder limit is enforced here. An order above it throws rather than returning a
        // value.
        if (!CanCalculate)
            throw new InvalidOperationException("This object's internal state (properties of VehicleInfo and/or VibrationController values) are such that calculation without exception is not possible.");

        // The result is engine RPM times order, with no conversion to Hz. For example, 3000 RPM at
        // order 2 gives 6000.
        var freq = engineRpm * Order;
        if (double.IsNaN(freq))
            return double.NaN;
        return freq;
    }

    /// <summary>
    /// Gets the help URL to be used for the Help button in the GUI.
    /// </summary>
    public override string GetHelpLink()
    {
        return _helpUrl;
    }


    #endregion IVibration Members
}
