/*
 * Works out how many columns a set of choices needs, given the maximum rows per column as a string
 * converter parameter. A value that is not an int, or a parameter that does not parse, passes
 * through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChoicesToColumnsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int choices))
            {
                return value;
            }

            if (parameter is string parameterAsString && int.TryParse(parameterAsString, out var maxRows))
            {
                // Ceiling division: 7 choices with parameter "3" gives 7/3 = 2, plus 1 for the
                // remainder, so 3 columns. A parameter of "0" raises DivideByZeroException.
                return ((choices / maxRows) + ((choices % maxRows) > 0 ? 1 : 0));
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
