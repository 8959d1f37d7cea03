/*
 * Converts temperatures between Fahrenheit and Celsius; for example 212 F gives (212 - 32) / 1.8 =
 * 100 C.
 */
namespace BatteryTest
{
    public static class UnitConversion
    {
        public static double ConvertFahrenheitToCelsius(double value)
        {
            return (value - 32.0) / 1.8;
        }

        public static double ConvertCelsiusToFahrenheit(double value)
        {
            return value * 1.8 + 32.0;
        }
    }
}
