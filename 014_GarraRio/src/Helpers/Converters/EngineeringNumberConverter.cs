/*
 * Formats an EngineeringNumber as resource-based text, with a precision taken from the converter
 * parameter. Any other value shows the localized not-available string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class EngineeringNumberConverter : IValueConverter
    {
        /// <summary>
        /// Resolved on the first value that is not an EngineeringNumber and then reused by this
        /// converter instance.
        /// </summary>
        private Localizer localizer;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var number = value as EngineeringNumber;

            if (number != null)
            {
                int digitsNumber;
                // The parameter gives a digit count and the precision is one less, so "3" gives
                // precision 2. A missing or unparsable parameter gives 0.
                var precision = (int.TryParse(parameter?.ToString(), out digitsNumber))
                    ? digitsNumber - 1
                    : 0;

                return number.ToResourceString(precision);
            }

            if (localizer == null)
            {
                localizer = VelbebexIoC.Default.Resolve<Localizer>(Resources.id);
            }

            return localizer.GetString(Resources.VerticalScale_NotAvailable);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the value's string form, or null for a null value.
            return value?.ToString();
        }
    }
}
