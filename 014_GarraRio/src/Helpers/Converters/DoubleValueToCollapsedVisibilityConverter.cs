/*
 * Shows an element while a double is strictly greater than a threshold parsed from the string
 * parameter, and collapses it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class DoubleValueToCollapsedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double doubleValue;
            if (value is double)
            {
                doubleValue = (double) value;
            }
            else
            {
                // A value that is not a double, such as null or a boxed int, always shows the
                // element.
                return Visibility.Visible;
            }

            // A missing or unparsable parameter gives a limit of 0. Parsing uses the current
            // culture, not the culture passed in. For example, parameter "2.5" with value 2.5
            // collapses the element.
            double limit = (parameter == null || !double.TryParse(parameter as string, out var result)) ? 0 : result;

            return doubleValue > limit ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
