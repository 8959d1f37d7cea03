using System;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Delta converter which returns a resource string for any EngineeringNumber passed in.
    /// </summary>
    internal sealed class RulerDeltaEngineeringNumberConverter : IValueConverter
    {
        #region Member Variables
        /// <summary>Wrapped class holding resource strings.</summary>
        private Localizer _localizer;
        #endregion
        #region Member Functions
        /// <summary>
        /// Convert method which accepts an EngineeringNumber and returns the string formatted
        /// to the decimal places specified in parameter.
        /// </summary>
        /// <param name="value">The value expected to be an engineering number.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">The number of decimal places to show (as a string).</param>
        /// <param name="culture">Unused.</param>
        /// <returns>A localized placeholder if 'value' is not an EngineeringNumber, otherwise the toString we've created.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is EngineeringNumber engineeringNumber)
            {
                // Any parameter whose ToString parses as an int is accepted, including a boxed
                // int. Anything else, or no parameter, gives zero decimal places. TryParse uses
                // the current culture.
                int decimalPlaces = (parameter != null && int.TryParse(parameter.ToString(), out int decimalPlaceCount)) ? decimalPlaceCount : 0;

                return engineeringNumber.ToResourceString(decimalPlaces);
            }
            // Resolved lazily on the first value that is not a number and reused afterwards.
            // Converters that only ever see numbers never touch the container.
            if (_localizer == null)
            {
                _localizer = VelbebexIoC.Default.Resolve<Localizer>("PlaceHolderResourceSet");
            }
            return _localizer.GetString("FORMAT_ENG_LABEL_UNITS");
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack returns a string, not an EngineeringNumber; null passes through as null.
            if (value == null)
            {
                return null;
            }
            return value.ToString();
        }
        #endregion
    }
}
