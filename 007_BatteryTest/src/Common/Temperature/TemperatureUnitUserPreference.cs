/*
 * Reports whether the shared options resolved from the service container set the temperature unit
 * to Fahrenheit, returning false when no options or no such option exist.
 */
using BatteryTest.Analyser;
using MelnoZa.Common.Interfaces;
using Velbebex;
using BrivaVik.Units;

namespace BatteryTest
{
    public static class TemperatureUnitUserPreference
    {
        private const string OptionUnitUsedForTemperature = MelnoZa.Common.Options.OptionConstants.MeasuredValues.TemperatureUnit;

        public static bool GetFahrenheitSelectedAsPreferredUnitInPreferences()
        {
            var result = false;
            var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
            if (commonOptions != null && commonOptions.Contains(OptionUnitUsedForTemperature))
            {
                // The test is on the option value's type, TemperatureF, not its text.
                result = commonOptions.Option(OptionUnitUsedForTemperature).Value is TemperatureF;
            }

            return result;
        }
    }
}
