namespace BatteryTest
{
    public enum BatteryCondition
    {
        Ok = 0,
        Replace = 1,
        Recharge = 2,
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
    }
}
