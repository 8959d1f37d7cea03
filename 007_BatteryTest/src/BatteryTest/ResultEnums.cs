/*
 * Defines the codes a test reports for battery condition and charging state, plus the result
 * sections its steps are grouped under.
 */
namespace BatteryTest
{
    public enum BatteryCondition
    {
        Ok = 0,
        Replace = 1,
        Recharge = 2,
        /// <summary>
        /// Good and Marginal share the values of Ok and Recharge, so comparisons cannot tell them
        /// apart.
        /// </summary>
        Good = Ok,
        Marginal = Recharge,
    }

    public enum ChargingStatus
    {
        Charging = 0,
        Not_Charging = 1,
        Too_High = 2,
    }

    public enum ResultSection
    {
        Battery = 0,
        Motor = 1,
        Charging = 2,
        ExtendedDrop = 3,

        // names the processors and the report use for the same groups
        Summary = Battery,
        Status = Battery,
        Analyzer = Battery,
        MOTOR = Motor,
        Intelligenz = Motor,
        Ladungsmanagement = Charging,
        EXTENDED_DROP = ExtendedDrop,
        NutzerTestparameter = ExtendedDrop,
    }
}
