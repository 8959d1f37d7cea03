/*
 * Chooses between two bound values by a bool flag: when values[0] is true it returns values[1],
 * otherwise values[2].
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ConditionalConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The two candidates must have the same runtime type unless either is null. A
            // different count, mismatched types or a flag that is not a bool throws
            // ArgumentException.
            if (values.Length == 3 && 
                (values[1] == null || values[2] == null || values[1].GetType() == values[2].GetType()) &&
                values[0] is bool isOutOfBounds)
            {
                return isOutOfBounds ? values[1] : values[2];
            }
            throw new ArgumentException("Invalid conversion arguments. Converter requires 5 values of the same type where first one is a bool.");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
