/*
 * Scales a current by dividing it by a factor that grows linearly with battery temperature.
 */
namespace BatteryTest.Batteries
{
    public static class BatteryCompensate
    {
        public static double CompensateCca(double current, double batteryTemperature)
        {
            // B = A/(0.00412*BatteryTemperature+0.852)
            return current / (0.00412 * batteryTemperature + 0.852);
        }
    }
}
